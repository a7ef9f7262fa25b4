using System.Security.Cryptography.Xml;
using System.Xml;
using Velsara.Eet.Serialization;

namespace Velsara.Eet.Security.XmlSigning {
	/// <summary>
	/// SignedXml that also finds the element a reference points to by its wsu:Id, as WS-Security
	/// marks the SOAP body.
	/// </summary>
	internal class WsuIdSignedXml : SignedXml {
		public WsuIdSignedXml(XmlDocument document) : base(document) { }

		public override XmlElement GetIdElement(XmlDocument document, string idValue) {
			return base.GetIdElement(document, idValue) ?? FindByWsuId(document, idValue);
		}

		internal static XmlElement FindByWsuId(XmlDocument document, string id) {
			foreach (XmlElement element in document.GetElementsByTagName("*")) {
				if (element.GetAttribute("Id", EetXmlSerializer.Wsu.NamespaceName) == id)
					return element;
			}
			return null;
		}
	}
}
