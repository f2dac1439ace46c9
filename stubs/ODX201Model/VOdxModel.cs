// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): loading ODX files and resolving ODX-LINKs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    /// <summary>A file that is missing or is not ODX XML.</summary>
    public class VOdxLoadException : Exception
    {
        public VOdxLoadException(string message) : base(message)
        {
        }
    }

    /// <summary>The ODX files loaded together; ODX-LINKs resolve across all of them.</summary>
    public class VOdxModel
    {
        private static readonly XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        private readonly Dictionary<XElement, VOdxElement> elements = new Dictionary<XElement, VOdxElement>();
        private readonly Dictionary<string, List<VOdxElement>> elementsById = new Dictionary<string, List<VOdxElement>>();
        private readonly Dictionary<string, List<VOdxlink>> linksById = new Dictionary<string, List<VOdxlink>>();
        private readonly List<VOdx> roots = new List<VOdx>();

        public static VOdxModel Load(IEnumerable<string> fileNames)
        {
            VOdxModel model = new VOdxModel();
            foreach (string fileName in fileNames)
            {
                model.LoadFile(fileName);
            }
            return model;
        }

        /// <summary>Every element of every file, in document order.</summary>
        public IEnumerable<VOdxElement> AllElements()
        {
            return roots.SelectMany(root => new[] { root }.Concat(root.Descendants()));
        }

        private void LoadFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new VOdxLoadException(fileName + ": file not found");
            }
            XDocument document;
            try
            {
                document = XDocument.Load(fileName);
            }
            catch (XmlException e)
            {
                throw new VOdxLoadException(fileName + ": not well-formed XML: " + e.Message);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new VOdxLoadException(fileName + ": cannot be read: " + e.Message);
            }
            if (document.Root.Name.LocalName != "ODX")
            {
                throw new VOdxLoadException(fileName + ": not an ODX file (root element is " + document.Root.Name.LocalName + ")");
            }
            foreach (XElement element in document.Root.DescendantsAndSelf())
            {
                element.Name = element.Name.LocalName;
            }
            roots.Add((VOdx)Create(document.Root, null, new VOdxFileInfo(fileName)));
        }

        private VOdxElement Create(XElement xml, VOdxElement parent, VOdxFileInfo fileInfo)
        {
            string xsiType = (string)xml.Attribute(xsi + "type");
            VOdxElement element = VOdxElementFactory.Create(xml.Name.LocalName, parent == null ? null : parent.Xml.Name.LocalName, xsiType,
                                                                  xml.Element("SHORT-NAME") != null,
                                                                  xml.Attribute("ID-REF") != null || xml.Name.LocalName.EndsWith("-SNREF"));
            VOdxTagEnum tag = xsiType == null ? VOdxTagEnum.UNDEFINED : VOdxTagEnumMapper.CharToEnum(xsiType);
            if (tag == VOdxTagEnum.UNDEFINED && !VOdxElementFactory.ParamKinds.Contains(xml.Name.LocalName))
            {
                tag = VOdxTagEnumMapper.CharToEnum(xml.Name.LocalName);
            }
            element.Init(xml, this, parent, fileInfo, tag);
            elements[xml] = element;

            string id = (string)xml.Attribute("ID");
            if (id != null)
            {
                Index(elementsById, id, element);
            }
            string idRef = (string)xml.Attribute("ID-REF");
            if (idRef != null && element is VOdxlink)
            {
                Index(linksById, idRef, (VOdxlink)element);
            }
            foreach (XElement child in xml.Elements())
            {
                Create(child, element, fileInfo);
            }
            return element;
        }

        private static void Index<T>(Dictionary<string, List<T>> index, string key, T value)
        {
            List<T> list;
            if (!index.TryGetValue(key, out list))
            {
                list = new List<T>();
                index[key] = list;
            }
            list.Add(value);
        }

        internal VOdxElement GetElement(XElement xml)
        {
            VOdxElement element;
            return elements.TryGetValue(xml, out element) ? element : null;
        }

        internal IEnumerable<VOdxlink> GetLinksTo(string id)
        {
            List<VOdxlink> links;
            return linksById.TryGetValue(id, out links) ? links : Enumerable.Empty<VOdxlink>();
        }

        internal bool HasId(string id)
        {
            return elementsById.ContainsKey(id);
        }

        /// <summary>
        /// The element with that ID: with a DOCREF, inside the category or DIAG-LAYER of that SHORT-NAME; without
        /// one, inside the category of the referencing element. Null when there is none.
        /// </summary>
        internal VOdxElement FindById(string idRef, string docref, VOdxElement referencingElement)
        {
            List<VOdxElement> candidates;
            if (idRef == null || !elementsById.TryGetValue(idRef, out candidates))
            {
                return null;
            }
            if (string.IsNullOrEmpty(docref))
            {
                VOdxCategory category = referencingElement.GetCategory();
                return candidates.FirstOrDefault(candidate => candidate.GetCategory() == category);
            }
            return candidates.FirstOrDefault(candidate => IsInDocument(candidate, docref));
        }

        private static bool IsInDocument(VOdxElement element, string docref)
        {
            for (VOdxElement ancestor = element; ancestor != null; ancestor = ancestor.GetParent())
            {
                if ((ancestor is VOdxCategory || ancestor is VDiagLayer) && ((VQualified)ancestor).GetShortName() == docref)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
