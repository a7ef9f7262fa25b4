namespace Velsara.Print.Models
{
    /// <summary>
    /// Class represents a printable data object - cash register
    /// </summary>
    public class PrintableCashRegister
    {
        /// <summary>
        /// Cash register code key.
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Cash register name.
        /// </summary>
        public string Name { get; set; }
    }
}
