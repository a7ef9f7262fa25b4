/*
 * Variant types whose display names come from resources: None shows MphStart and Mic uses Strings
 * instead of FormattedStrings. Mic is fixed at 3, while the others count up from 0.
 */
using System.ComponentModel.DataAnnotations;
using ralsaLio.Resources;

namespace ralsaLio.Api
{
	public enum MphVariantType
	{
		[Display(ResourceType = typeof(FormattedStrings), Name = nameof(FormattedStrings.MphStart))]
		None,

		[Display(ResourceType = typeof(FormattedStrings), Name = nameof(FormattedStrings.MphBasic))]
		Basic,

		[Display(ResourceType = typeof(FormattedStrings), Name = nameof(FormattedStrings.MphPro))]
		Pro,

		[Display(ResourceType = typeof(Strings), Name = nameof(Strings.Mic))]
		Mic = 3
	}
}
