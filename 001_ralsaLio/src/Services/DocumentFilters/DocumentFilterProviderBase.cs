/*
 * Gives a lazily built default filter and loads or saves one filter type as JSON under an
 * application property whose name each subclass supplies. Reads and writes go through
 * ApplicationProperty with that same name.
 */
using Newtonsoft.Json;
using ralsaLio.AppProperties;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.DocumentFilters
{
	[IocRegisterIncludingInterfacesAsSingleton]
	public abstract class DocumentFilterProviderBase<TDocumentFilter> : IDocumentFilterProvider<TDocumentFilter>
		where TDocumentFilter : DocumentFilterBase, new()
	{
		private TDocumentFilter defaultFilter;

		public TDocumentFilter DefaultFilter
		{
			get
			{
				// Built and initialized on the first read only; later reads return the same cached
				// instance.
				if (this.defaultFilter == null)
				{
					this.defaultFilter = new TDocumentFilter();
					this.defaultFilter.Initialize();
				}

				return this.defaultFilter;
			}
		}

		protected abstract string FilterAppPropertyName { get; }

		public TDocumentFilter GetFilterFromAppProperty()
		{
			return ApplicationProperty.GetObjectPropertyValue<TDocumentFilter>(this.FilterAppPropertyName);
		}

		public void SaveFilterToAppProperty(TDocumentFilter filter)
		{
			// Serialized with Json.NET so that GetFilterFromAppProperty can read it back under the
			// same property name.
			ApplicationProperty.SavePropertyValue(this.FilterAppPropertyName, JsonConvert.SerializeObject(filter), true);
		}
	}
}
