/*
 * Suggestion request without attachments: its file sequence is empty, so the envelope carries an
 * empty files element.
 */
using ralsaLio.ServiceBox.Data;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralsaLio.ServiceBox.XmlRequest
{
    public class SuggestionMessageXmlRequest : ServiceBoxXmlRequestBase<SuggestionMessageDataContainer>
    {
        protected override IEnumerable<XElement> GetServiceBoxFileElements(SuggestionMessageDataContainer data)
        {
            yield break;
        }
    }
}
