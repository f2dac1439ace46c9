// Stand-in for the ODX model library (Vector.ODXToolset.ODX201Model): which class stands for which element.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Vector.ODXToolset.ODX201Model
{
    /// <summary>The element (and xsi:type) a model class stands for; a class may carry several.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    internal class OdxElementAttribute : Attribute
    {
        public OdxElementAttribute(string name, string xsiType = null, string parent = null)
        {
            Name = name;
            XsiType = xsiType;
            Parent = parent;
        }

        public string Name { get; }

        public string XsiType { get; }

        /// <summary>Only under a parent of that name, where one element name stands for different things.</summary>
        public string Parent { get; }
    }

    /// <summary>The tag a model class adds to the tags of its elements and of those derived from it.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal class OdxTagAttribute : Attribute
    {
        public OdxTagAttribute(VOdxTagEnum tag)
        {
            Tag = tag;
        }

        public VOdxTagEnum Tag { get; }
    }

    internal static class VOdxElementFactory
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static readonly Dictionary<Type, VOdxTagEnum> BaseTags = new Dictionary<Type, VOdxTagEnum>();

        /// <summary>The xsi:types of PARAM (VALUE, CODED-CONST, ...): a PARAM is of such a kind through its xsi:type only.</summary>
        internal static readonly HashSet<string> ParamKinds = new HashSet<string>();

        static VOdxElementFactory()
        {
            foreach (Type type in typeof(VOdxElement).Assembly.GetTypes().Where(t => typeof(VOdxElement).IsAssignableFrom(t)))
            {
                foreach (OdxElementAttribute element in type.GetCustomAttributes(typeof(OdxElementAttribute), false))
                {
                    types.Add(Key(element.Name, element.Parent, element.XsiType), type);
                    if (element.Name == "PARAM" && element.XsiType != null)
                    {
                        ParamKinds.Add(element.XsiType);
                    }
                }
                OdxTagAttribute tag = (OdxTagAttribute)Attribute.GetCustomAttribute(type, typeof(OdxTagAttribute), false);
                if (tag != null)
                {
                    BaseTags[type] = tag.Tag;
                }
            }
        }

        private static string Key(string name, string parent, string xsiType)
        {
            return name + "|" + parent + "|" + xsiType;
        }

        /// <summary>A new object of the class for that element: by name, parent and xsi:type, then by name and parent or xsi:type, then by name; a plain VOdxlink, VQualified or VOdxElement for others.</summary>
        internal static VOdxElement Create(string name, string parent, string xsiType, bool hasShortName, bool isLink)
        {
            Type type;
            if (types.TryGetValue(Key(name, parent, xsiType), out type)
                || types.TryGetValue(Key(name, parent, null), out type)
                || types.TryGetValue(Key(name, null, xsiType), out type)
                || types.TryGetValue(Key(name, null, null), out type))
            {
                return (VOdxElement)Activator.CreateInstance(type, true);
            }
            if (isLink)
            {
                return new VOdxlink();
            }
            return hasShortName ? new VQualified() : new VOdxElement();
        }
    }
}
