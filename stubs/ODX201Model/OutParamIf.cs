// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): a VALUE PARAM as the target of an OUT-PARAM-IF-SNREF.
namespace Vector.ODXToolset.ODX201Model
{
    public partial class VValue
    {
        public bool IsValue()
        {
            return true;
        }

        public bool IsOutputParam()
        {
            return false;
        }

        public VValue GetAsValue()
        {
            return this;
        }

        public VOutputParam GetAsOutputParam()
        {
            return null;
        }
    }
}
