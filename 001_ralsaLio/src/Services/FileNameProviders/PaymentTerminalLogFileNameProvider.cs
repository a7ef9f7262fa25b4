/*
 * Returns a text log file name made of a fixed prefix and the local time formatted as
 * yyMMddHHmmss, so names differ per second.
 */
using System;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Services.FileNameProviders
{
	[IocRegisterIncludingInterfacesAsSingleton]
	public class PaymentTerminalLogFileNameProvider : IPaymentTerminalLogFileNameProvider
	{
		public string GetFileName() => $"Log_platebniho_terminalu-{DateTime.Now:yyMMddHHmmss}.txt";
	}
}
