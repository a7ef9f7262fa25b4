// Part of the stand-in for the accounting server on the customer's network: the namespaces of its
// XML exchange format. They are not written out here; the client's dataPack namespace (ending
// in data.xsd) gives the folder, and every other schema file sits beside it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace MServer
{
    public sealed class Schema
    {
        private const string DataFile = "data.xsd";

        private static readonly (string Prefix, string File)[] Files =
        {
            ("dat", DataFile), ("rsp", "response.xsd"), ("rdc", "documentresponse.xsd"), ("typ", "type.xsd"),
            ("lst", "list.xsd"), ("lStk", "list_stock.xsd"), ("lAdb", "list_addBook.xsd"), ("stk", "stock.xsd"),
            ("adb", "addressbook.xsd"), ("pay", "payment.xsd"), ("nms", "numericalSeries.xsd"), ("ftr", "filter.xsd"),
        };

        private readonly string folder;

        public Schema(XNamespace dataPackNamespace)
        {
            string name = dataPackNamespace.NamespaceName;
            if (!name.EndsWith("/" + DataFile, StringComparison.Ordinal))
            {
                throw new InvalidOperationException("The request is not a data pack of the exchange format.");
            }
            folder = name.Substring(0, name.Length - DataFile.Length);
        }

        public XNamespace Data => this[DataFile];
        public XNamespace Response => this["response.xsd"];
        public XNamespace DocumentResponse => this["documentresponse.xsd"];
        public XNamespace Type => this["type.xsd"];
        public XNamespace List => this["list.xsd"];
        public XNamespace ListStock => this["list_stock.xsd"];
        public XNamespace ListAddressBook => this["list_addBook.xsd"];
        public XNamespace Stock => this["stock.xsd"];
        public XNamespace AddressBook => this["addressbook.xsd"];
        public XNamespace Payment => this["payment.xsd"];
        public XNamespace NumericalSeries => this["numericalSeries.xsd"];
        public XNamespace Filter => this["filter.xsd"];

        public XNamespace this[string file] => folder + file;

        /// <summary>
        /// Prefix declarations for an answer's root, so the elements copied into it keep readable
        /// prefixes.
        /// </summary>
        public IEnumerable<XAttribute> Declarations()
        {
            return Files.Select(file => new XAttribute(XNamespace.Xmlns + file.Prefix, this[file.File]));
        }

        /// <summary>
        /// True when the name is in the given schema file, whatever folder the document uses.
        /// </summary>
        public static bool IsIn(XName name, string file)
        {
            return name.NamespaceName.EndsWith("/" + file, StringComparison.Ordinal);
        }
    }
}
