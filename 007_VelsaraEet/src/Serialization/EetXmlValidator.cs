/*
 * Validates the first Trzba element of a request against the XSD embedded in the assembly, which
 * is reloaded on each call. All validation messages are gathered into one error result, joined by
 * newlines.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Velsara.Common.Util;
using Velsara.Eet.Resources;

namespace Velsara.Eet.Serialization {
	/// <summary>
	/// Validates the Trzba element of the SOAP body against the schema embedded in this library.
	/// </summary>
	public class EetXmlValidator : IEetXmlValidator {
		private const string SchemaResourceName = "Velsara.Eet.Serialization.EetRequestSchema.xsd";

		private static XmlSchemaSet LoadSchemas() {
			var schemas = new XmlSchemaSet();
			using (var stream = typeof(EetXmlValidator).Assembly.GetManifestResourceStream(SchemaResourceName))
			using (var reader = XmlReader.Create(stream)) {
				// The schema is registered under the Eet namespace, so only elements in that
				// namespace are checked against it.
				schemas.Add(EetXmlSerializer.Eet.NamespaceName, reader);
			}
			return schemas;
		}

		public CommonOperationResult ValidateRequest(XDocument request) {
			XElement sale = request.Descendants(EetXmlSerializer.Eet + "Trzba").FirstOrDefault();
			if (sale == null)
				return CommonOperationResult.Error(Strings.MissingSaleElement);

			var errors = new List<string>();
			// Copying the element into a new document makes it the root element there. The handler
			// collects each message instead of letting validation throw.
			new XDocument(new XElement(sale)).Validate(LoadSchemas(), (sender, e) => errors.Add(e.Message));
			return errors.Count == 0 ? CommonOperationResult.Ok() : CommonOperationResult.Error(string.Join("\n", errors));
		}
	}
}
