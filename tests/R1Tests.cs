using Xunit;

namespace Vector.ODX201AsamRuleSet.Tests
{
    public class R1Tests
    {
        [Fact]
        public void Asam001()
        {
            string admin = "<ADMIN-DATA><LANGUAGE>{0}</LANGUAGE></ADMIN-DATA>";
            Assert.Contains("LANGUAGE is 'en'", Odx.Details(Odx.Check(Odx.BaseVariant(string.Format(admin, "en"))), "Asam001"));
            Assert.Empty(Odx.Details(Odx.Check(Odx.BaseVariant(string.Format(admin, "deu"))), "Asam001"));
        }
    }
}
