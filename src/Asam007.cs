/*
 * Reports an error for each MATCHING-REQUEST-PARAM in a DIAG-SERVICE's positive or negative
 * responses whose REQUEST-BYTE-POS plus BYTE-LENGTH runs past the end of that service's request.
 * Apply first works out the request length from the request's own params through ParamPositioner.
 * It then gathers the matching request params from every linked response and compares each one
 * against that length. RegisterInConfiguration binds the rule to DIAG-SERVICE elements, and any
 * other focus node makes Apply return without an issue.
 */
using System;
using System.Collections.Generic;
using Vector.ODX201Access;
using Vector.ODX201Rules;
using Vector.ODXToolset.ODX201Model;
namespace Vector.ODX201AsamRuleSet
{
    /// <summary>
    /// Rule "Asam007"
    /// </summary>
    class Asam007 : Rule
    {
        /// <summary>
        /// Checks if request bytelength of request and matched paramas fits together
        /// </summary>
        internal Asam007()
            : base("Asam007",
            IssueLevel.ERROR,
            "Invalid PARAM of type MATCHING-REQUEST-PARAM",
            "Check for every DIAG-COMM with a defined request bytelength for every " +
            "MATCHING-REQUEST-PARAM element if the value of the REQUEST-BYTE-POS added " +
            "to BYTE-LENGTH is lesser than or equal to the byte length of the request " +
            "belonging to the same DIAG-COMM.",
            "PARAM cannot be evaluated properly",
            "Correct MATCHING-REQUEST-PARAM's BYTE-LENGTH and REQUEST-BYTE-POS or the byte " +
            "length of the appropriate REQUEST")
        // keep always empty line above
        {
        }

        /// <see cref="Rule.Apply(Context)"/>
        public override void Apply(Context context)
        {
            // OnRule and the debug line are sent before any type check, so they fire for every
            // focus node, including ones the rule then ignores.
            context.Publisher.OnRule(this);
            VOdxElement odxElem = context.FocusOdxNode;
            context.Publisher.OnDebugInfo(this.Id + " @" + odxElem.GetXPath());

            VDiagService diagService = context.FocusOdxNode as VDiagService;
            if (diagService == null)
            {
                return;
            }

            // Without a request reference that resolves to a request there is no length to compare
            // against, so the service is skipped.
            if (!diagService.HasRequestRef())
            {
                return;
            }

            if (!diagService.GetRequestRef().HasRequest())
            {
                return;
            }

            VRequest request = diagService.GetRequestRef().GetRequest();

            // Get the bytelength of the request
            uint requestLength = 0;
            // The positioner covers all request params within the current diag layer, and each
            // param is then looked up in it by short name.
            ParamPositioner paramPositioner = new ParamPositioner(request.ParamCollection(), context.ElementContext.DiagLayer, false);
            foreach (VParam requestParam in request.ParamCollection())
            {
                ParamPosition paramPosition = paramPositioner.GetParamPositionByShortname(requestParam.GetShortName());
                // If any single param lacks a byte position, a bit position or a bit length,
                // whether given or calculable, the request length is unknown and the whole service
                // is skipped, not just that param.
                if (!paramPosition.HasBytePosition() && !paramPosition.HasCalculatableBytePosition())
                {
                    return;
                }

                if (!paramPosition.HasBitPosition() && !paramPosition.HasCalculatableBitPosition())
                {
                    return;
                }

                if (!paramPosition.HasBitLength())
                {
                    return;
                }

                int bytePos = paramPosition.HasBytePosition() ? paramPosition.BytePosition : paramPosition.CalculatedBytePosition;
                int bitPos = paramPosition.HasBitPosition() ? paramPosition.BitPosition : paramPosition.CalculatedBitPosition;
                // Number of bytes the param spans from its byte position: bit position 3 with bit
                // length 10 gives ceil(13 / 8) = 2 bytes.
                uint paramByteLength = (uint)Math.Ceiling((bitPos + paramPosition.BitLength) / 8d);
                // The request length is the largest end byte over all params: the param above at
                // byte position 2 ends at 2 + 2 = 4.
                if (requestLength < bytePos + paramByteLength)
                {
                    requestLength = (uint)bytePos + paramByteLength;
                }
            }

            // Zero remains only when the request has no params, so there is nothing to measure
            // against.
            if (requestLength == 0)
            {
                return;
            }

            // A set of MATCHING-REQUEST-PARAMs which are referenced via POS-RESPONSE and NEG-RESPONSE
            List<VParam> matchingRequestParams = new List<VParam>();

            VPosResponseLinkCollection posResponseCollection = diagService.PosResponseLinkCollection();
            foreach (VPosResponseLink posResponseLink in posResponseCollection)
            {
                // Links whose positive response does not resolve are passed over; negative
                // responses below are handled the same way.
                if (posResponseLink.HasPosResponse())
                {
                    VPosResponse posResponse = posResponseLink.GetPosResponse();
                    // Every MATCHING-REQUEST-PARAM of each response is checked.
                    matchingRequestParams.AddRange(posResponse.ParamCollection().FindAll(lParam => lParam is VMatchingRequestParam));
                }
            }

            VNegResponseLinkCollection negResponseCollection = diagService.NegResponseLinkCollection();
            foreach (VNegResponseLink negResponseLink in negResponseCollection)
            {
                if (negResponseLink.HasNegResponse())
                {
                    VNegResponse negResponse = negResponseLink.GetNegResponse();
                    matchingRequestParams.AddRange(negResponse.ParamCollection().FindAll(lParam => lParam is VMatchingRequestParam));
                }
            }

            if (matchingRequestParams.Count == 0)
            {
                return;
            }

            foreach (VParam param in matchingRequestParams)
            {
                VMatchingRequestParam matchingRequestParam = param as VMatchingRequestParam;
                if (matchingRequestParam != null)
                {
                    // End of the matched bytes: REQUEST-BYTE-POS 3 with BYTE-LENGTH 2 gives 5,
                    // which passes against a 5-byte request and is reported against a 4-byte one,
                    // because equality is allowed.
                    uint matchingRequestParamLength = (uint)(matchingRequestParam.GetRequestBytePos() + matchingRequestParam.GetByteLength());
                    if (matchingRequestParamLength > requestLength)
                    {
                        string message = string.Format("MATCHING-REQUEST-PARAM's '{0}' REQUEST-BYTE-POS (= {1}) added to BYTE-LENGTH (= {2}) is not less than or equal to the REQUEST's '{3}' bytelength (= {4}).",
                                                         matchingRequestParam.GetShortName(),
                                                         matchingRequestParam.GetRequestBytePos(),
                                                         matchingRequestParam.GetByteLength(),
                                                         request.GetShortName(),
                                                         requestLength);
                        // The issue is filed on the diag service rather than the response param,
                        // so one service can get several issues, one per offending param.
                        Issue issue = new Issue(IssueLevel, Id, Message, Description, Implications, CorrectiveAction, message, diagService.OdxFileInfo.FileName, diagService.GetXPath(), diagService, context.ElementContext);
                        context.Publisher.OnIssue(issue);
                    }
                }
            }
        }

        /// <see cref="Rule.RegisterInConfiguration(Configuration)"/>
        public override void RegisterInConfiguration(Configuration configuration)
        {
            // Registering under DIAG_SERVICE is what makes the cast to VDiagService in Apply
            // succeed.
            configuration.Rules[VOdxTagEnum.DIAG_SERVICE].Add(this);
        }
    }
}
