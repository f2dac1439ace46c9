/*
 * Checks that the text content of seven kinds of flash-related ODX elements can be read as the
 * data type the element declares, and publishes an Issue on the element when it cannot.
 * RegisterInConfiguration hooks the rule to those seven tags. For each focused element, Apply
 * announces itself, then SetContentAndType pulls out the content and maps the element's own type
 * enum onto VSessionSubElemType. Only BYTEFIELD (hex-binary text) and UINT32 (unsigned 32-bit
 * decimal) are actually verified. Any other type, or an element whose type cannot be mapped,
 * passes without an issue.
 */
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;

namespace Vector.ODX201AsamRuleSet
{
    class Asam075 : Rule
    {
        internal Asam075() : base("Asam075",
                                  IssueLevel.Sev1Issue,
                                  "Invalid content for specified TYPE",
                                  "The CONTENT of these elements must correspond with the datatype defined by the attribute TYPE. For example: If the TYPE is A_UINT32, then the CONTENT must be interpretable as an A_UINT32 value.",
                                  "Element cannot be evaluated properly",
                                  "Change content to specified TYPE or adapt TYPE to content.")
        {
        }

        /// <summary>
        /// Applies the rule.
        /// </summary>
        /// <param name="context">The context.</param>
        public override void Apply(Context context)
        {
            // Announced before any filtering, so the publisher sees the rule even for elements
            // that are skipped below.
            context.Publisher.OnRule(this);

            VOdxElement odxNode = context.FocusOdxNode;

            // ODX Checker Debug Info
            context.Publisher.OnDebugInfo(Id + " @" + odxNode.GetXPath(VXPathType.AnyPathShort));
            
            // set content and type at the same time to assure that content has really been set when type is not "unknown"
            string content;
            VSessionSubElemType type;
            // A false result means the element is none of the seven handled kinds, or its type has
            // no counterpart in VSessionSubElemType; there is then nothing to validate.
            if (!SetContentAndType(context.FocusOdxNode, out content, out type))
            {
                return;
            }

            // Only these two cases produce issues; ASCII and every other resolved type fall
            // through the switch unchecked.
            switch (type)
            {
                case VSessionSubElemType.BYTEFIELD:
                    // Hex-binary validity is decided entirely by StringUtils.IsHexBinaryString,
                    // and a failing content yields exactly one issue for this element.
                    if (!StringUtils.IsHexBinaryString(content))
                    {
                        // The tag enum is turned into its text form so the message names which
                        // kind of element failed.
                        string odxTag = VOdxTagEnumMapper.EnumToChar(context.FocusOdxNode.GetOdxTag());
                        string description = 
                            System.String.Format("Content '{0}' of element {1} is not of required type {2}", 
                                                 content, odxTag, "BYTEFIELD");

                        Issue issue = new Issue(IssueLevel, Id, Message, Description, 
                            Implications, CorrectiveAction, description, odxNode.OdxFileInfo.FileName, 
                            odxNode.GetXPath(VXPathType.AnyPathShort), odxNode, context.ElementContext);

                        context.Publisher.OnIssue(issue);
                    }
                    break;

                case VSessionSubElemType.UINT32:
                    uint uint32Val;
                    // uint.TryParse returns false for non-numeric text, for null and for values
                    // outside 0..4294967295. So '4294967295' passes, while '4294967296' or '-1' is
                    // reported.
                    if (!uint.TryParse(content, out uint32Val))
                    {
                        string odxTag = VOdxTagEnumMapper.EnumToChar(context.FocusOdxNode.GetOdxTag());
                        string description =
                            System.String.Format("Content '{0}' of element {1} is not of required type {2}", content,
                                                 odxTag, "UINT32");

                        Issue issue = new Issue(IssueLevel, Id, Message, Description, 
                            Implications, CorrectiveAction, description, 
                            odxNode.OdxFileInfo.FileName, odxNode.GetXPath(VXPathType.AnyPathShort), 
                            odxNode, context.ElementContext);

                        context.Publisher.OnIssue(issue);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the content and type of the odx element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="content">The content.</param>
        /// <param name="type">The type.</param>
        /// <returns>true if succeeded; false if not.</returns>
        private static bool SetContentAndType(VOdxElement element, out string content, out VSessionSubElemType type)
        {
            // Both outputs start at their empty values, so any element not matched below, or
            // matched with an unmapped type, leads to the false return.
            content = null;
            type = VSessionSubElemType.UNKNOWN;

            // For these five kinds the element's type getter already returns a
            // VSessionSubElemType, so content and type are copied as they are.
            if (element is VSecurityMethod)
            {
                content = ((VSecurityMethod)element).GetBaseMember();
                type = ((VSecurityMethod)element).GetType();
            }
            else if (element is VFwChecksum)
            {
                content = ((VFwChecksum)element).GetBaseMember();
                type = ((VFwChecksum)element).GetType();
            }
            else if (element is VValidityFor)
            {
                content = ((VValidityFor)element).GetBaseMember();
                type = ((VValidityFor)element).GetType();
            }
            else if (element is VFwSignature)
            {
                content = ((VFwSignature)element).GetBaseMember();
                type = ((VFwSignature)element).GetType();
            }
            else if (element is VChecksumResult)
            {
                content = ((VChecksumResult)element).GetBaseMember();
                type = ((VChecksumResult)element).GetType();
            }
            else if (element is VIdentValue)
            {
                content = ((VIdentValue)element).GetBaseMember();
                VIdentValue.VIdentValueType valueType = ((VIdentValue)element).GetType();

                // IDENT-VALUE has its own type enum, so it is translated. RAW is mapped to UINT32,
                // which means RAW content must parse as an unsigned 32-bit decimal. A value type
                // outside the three cases leaves the type UNKNOWN.
                switch (valueType)
                {
                    case VIdentValue.VIdentValueType.BYTEFIELD:
                        type = VSessionSubElemType.BYTEFIELD;
                        break;

                    case VIdentValue.VIdentValueType.RAW:
                        type = VSessionSubElemType.UINT32;
                        break;

                    case VIdentValue.VIdentValueType.ASCII:
                        type = VSessionSubElemType.ASCII;
                        break;
                }
            }
            else if (element is VEncryptCompressMethod)
            {
                content = ((VEncryptCompressMethod)element).GetBaseMember();
                VEncryptCompressMethod.VEncryptCompressMethodType valueType = ((VEncryptCompressMethod)element).GetType();

                // Same translation for the encrypt/compress method: BYTEFIELD and UINT32 carry
                // over, and any other value type stays UNKNOWN, which ends the check.
                switch (valueType)
                {
                    case VEncryptCompressMethod.VEncryptCompressMethodType.BYTEFIELD:
                        type = VSessionSubElemType.BYTEFIELD;
                        break;

                    case VEncryptCompressMethod.VEncryptCompressMethodType.UINT32:
                        type = VSessionSubElemType.UINT32;
                        break;
                }
            }
           
            // UNKNOWN is the only failure signal; the content itself is not inspected here and is
            // judged later by Apply.
            if (type.Equals(VSessionSubElemType.UNKNOWN))
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Registers in configuration.
        /// Outsourced from constructor for performance reasons.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // These seven registrations must stay in step with the branches of SetContentAndType.
            // A tag registered here without a branch there is always skipped, and a branch without
            // a registration is never reached.
            configuration.Rules[VOdxTagEnum.SECURITY_METHOD].Add(this);
            configuration.Rules[VOdxTagEnum.FW_CHECKSUM].Add(this);
            configuration.Rules[VOdxTagEnum.VALIDITY_FOR].Add(this);
            configuration.Rules[VOdxTagEnum.FW_SIGNATURE].Add(this);
            configuration.Rules[VOdxTagEnum.CHECKSUM_RESULT].Add(this);
            configuration.Rules[VOdxTagEnum.IDENT_VALUE].Add(this);
            configuration.Rules[VOdxTagEnum.ENCRYPT_COMPRESS_METHOD].Add(this);
        }
    }
}
