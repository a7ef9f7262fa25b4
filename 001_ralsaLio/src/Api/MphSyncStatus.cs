/*
 * Single-bit flags that combine with OR, for example New | Changed = 0b10010 = 18; Undefined is
 * zero.
 */
using System;

namespace ralsaLio.Api
{
	[Flags]
	public enum MphSyncStatus
	{
		Undefined = 0b0,
		Synchronized = 0b1,
		New = 0b10,
		Deleted = 0b100,
		DeletedOnClient = 0b1000,
		Changed = 0b10000,
		NewAndDeleted = 0b100000
	}
}
