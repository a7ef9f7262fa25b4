/*
 * Holds one index's name and SQL, and prints only the name.
 */
namespace ralsaLio.Migration.Metadata
{
	public class DatabaseIndexInfo
	{
		public string Name { get; set; }
		public string Sql { get; set; }

		public override string ToString() => Name;
	}
}
