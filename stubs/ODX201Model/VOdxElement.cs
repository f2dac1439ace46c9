// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): the base of every model element.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    public enum VXPathType
    {
        AnyPathShort,
        AsamPath,
        C,
        DataItem,
        ExternalDataAccessCpp,
        FILE_XPATH,
        FullPath,
        Intrinsic,
        LogicalLink,
        OdxDb,
        OdxId,
        OdxXPathId,
        XPATH_STATE_DEPENDENT
    }

    /// <summary>An element that ODX-LINKs can point at.</summary>
    public interface IReferencable
    {
        VOdxElement GetOdxElement();

        /// <summary>The ODX-LINKs of all loaded files that point at this element.</summary>
        IEnumerable<VOdxlink> References();
    }

    public class VOdxFileInfo
    {
        internal VOdxFileInfo(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(FileName); }
        }
    }

    /// <summary>
    /// One XML element of a loaded ODX file. The model makes one object per element and keeps it, so
    /// elements compare by identity.
    /// </summary>
    public class VOdxElement : IReferencable
    {
        internal XElement Xml { get; private set; }

        internal VOdxModel Model { get; private set; }

        private VOdxElement parent;
        private VOdxTagEnum tag;

        internal void Init(XElement xml, VOdxModel model, VOdxElement parentElement, VOdxFileInfo fileInfo, VOdxTagEnum odxTag)
        {
            Xml = xml;
            Model = model;
            parent = parentElement;
            OdxFileInfo = fileInfo;
            tag = odxTag;
        }

        public VOdxFileInfo OdxFileInfo { get; private set; }

        public VOdxTagEnum GetOdxTag()
        {
            return tag;
        }

        /// <summary>The element's own tag and those of its model class and base classes.</summary>
        public IEnumerable<VOdxTagEnum> GetOdxTags()
        {
            yield return tag;
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                VOdxTagEnum baseTag;
                if (VOdxElementFactory.BaseTags.TryGetValue(type, out baseTag))
                {
                    yield return baseTag;
                }
            }
        }

        public VOdxElement GetParent()
        {
            return parent;
        }

        public VOdx GetRootElement()
        {
            VOdxElement element = this;
            while (element.parent != null)
            {
                element = element.parent;
            }
            return element as VOdx;
        }

        /// <summary>The ODX category (DIAG-LAYER-CONTAINER, COMPARAM-SPEC, FLASH, ...) that holds this element.</summary>
        public VOdxCategory GetCategory()
        {
            return GetAncestor<VOdxCategory>();
        }

        public VOdxElement GetOdxElement()
        {
            return this;
        }

        public IEnumerable<VOdxlink> References()
        {
            string id = GetId();
            if (string.IsNullOrEmpty(id))
            {
                return Enumerable.Empty<VOdxlink>();
            }
            return Model.GetLinksTo(id).Where(link => link.Resolve() && link.GetReferencable() == this);
        }

        public string GetId()
        {
            return Attr("ID");
        }

        public string GetXPath()
        {
            return GetXPath(VXPathType.FILE_XPATH);
        }

        /// <summary>A path from the document root that names the element uniquely.</summary>
        public string GetXPath(VXPathType xpathType)
        {
            StringBuilder path = new StringBuilder();
            for (XElement element = Xml; element != null; element = element.Parent)
            {
                string step = "/" + element.Name.LocalName;
                XElement shortName = element.Element("SHORT-NAME");
                if (shortName != null)
                {
                    step += "[SHORT-NAME='" + shortName.Value + "']";
                }
                else if (element.Parent != null && element.Parent.Elements(element.Name).Skip(1).Any())
                {
                    step += "[" + (element.ElementsBeforeSelf(element.Name).Count() + 1) + "]";
                }
                path.Insert(0, step);
            }
            return path.ToString();
        }

        public override string ToString()
        {
            return Text("SHORT-NAME") ?? Xml.Name.LocalName;
        }

        internal T GetAncestor<T>() where T : class
        {
            for (VOdxElement element = parent; element != null; element = element.parent)
            {
                if (element is T)
                {
                    return element as T;
                }
            }
            return null;
        }

        internal IEnumerable<VOdxElement> Children()
        {
            return Xml.Elements().Select(Model.GetElement);
        }

        internal IEnumerable<VOdxElement> Descendants()
        {
            return Xml.Descendants().Select(Model.GetElement);
        }

        // Readers of the XML for the members of the derived classes.

        /// <summary>The first child element with that name, or null.</summary>
        internal XElement ChildXml(string name)
        {
            return Xml.Element(name);
        }

        /// <summary>True when a child element or an attribute of that name is there.</summary>
        protected bool Has(string name)
        {
            return Xml.Element(name) != null || Xml.Attribute(name) != null;
        }

        /// <summary>The text of a child element, or of an attribute, or null.</summary>
        protected string Text(string name)
        {
            XElement child = Xml.Element(name);
            if (child != null)
            {
                return child.Value;
            }
            XAttribute attribute = Xml.Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        protected string Attr(string name)
        {
            XAttribute attribute = Xml.Attribute(name);
            return attribute == null ? null : attribute.Value;
        }

        /// <summary>The element's own text.</summary>
        protected string BaseMember()
        {
            return Xml.Value;
        }

        protected uint UInt(string name)
        {
            uint value;
            return uint.TryParse(Text(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        protected bool Bool(string name, bool defaultValue)
        {
            string text = Text(name);
            return text == null ? defaultValue : text.Trim() == "true" || text.Trim() == "1";
        }

        /// <summary>The model object of the child element at that path, as T, or null.</summary>
        protected internal T Get<T>(params string[] path) where T : class
        {
            XElement element = Xml;
            foreach (string name in path)
            {
                element = element.Element(name);
                if (element == null)
                {
                    return null;
                }
            }
            return Model.GetElement(element) as T;
        }

        /// <summary>The items of a wrapper element (or of the element itself with no path), as T.</summary>
        protected internal List<T> Items<T>(params string[] path) where T : class
        {
            XElement element = Xml;
            foreach (string name in path)
            {
                element = element.Element(name);
                if (element == null)
                {
                    return new List<T>();
                }
            }
            return element.Elements().Select(Model.GetElement).OfType<T>().ToList();
        }

        /// <summary>True when the wrapper element at that path is there and holds at least one item.</summary>
        protected bool HasItems(params string[] path)
        {
            XElement element = Xml;
            foreach (string name in path)
            {
                element = element.Element(name);
                if (element == null)
                {
                    return false;
                }
            }
            return element.HasElements;
        }
    }

    /// <summary>The items of a wrapper element, with Count() as a method as the rules call it.</summary>
    public class VCollection<T> : List<T>
    {
        internal VCollection(IEnumerable<T> items) : base(items)
        {
        }

        public new int Count()
        {
            return base.Count;
        }
    }

    /// <summary>An element that carries a SHORT-NAME (and maybe a LONG-NAME).</summary>
    public class VQualified : VOdxElement
    {
        public string GetShortName()
        {
            return Text("SHORT-NAME");
        }

        public bool HasLongName()
        {
            return Has("LONG-NAME");
        }

        public string LongName()
        {
            return Text("LONG-NAME");
        }
    }

    /// <summary>The root element ODX of a file.</summary>
    [OdxElement("ODX")]
    public class VOdx : VOdxElement
    {
        public VIdRefMap GetIdRefMap()
        {
            return new VIdRefMap(Model);
        }
    }

    /// <summary>An ODX category: DIAG-LAYER-CONTAINER, COMPARAM-SPEC, FLASH, VEHICLE-INFO-SPEC, MULTIPLE-ECU-JOB-SPEC.</summary>
    [OdxElement("DIAG-LAYER-CONTAINER")]
    [OdxElement("FLASH")]
    [OdxElement("VEHICLE-INFO-SPEC")]
    public class VOdxCategory : VQualified
    {
    }
}
