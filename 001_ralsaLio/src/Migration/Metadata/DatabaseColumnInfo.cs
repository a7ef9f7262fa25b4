/*
 * Holds one table column's name and type, printed as "name type".
 */
namespace ralsaLio.Migration.Metadata
{
	public class DatabaseColumnInfo
	{
		public string Name { get; set; }
		public string Type { get; set; }

		public override string ToString() => Name + " " + Type;
	}
}
