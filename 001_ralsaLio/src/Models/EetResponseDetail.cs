/*
 * A plain pair of a numeric code and a message, with an empty constructor and one that sets both.
 */
namespace ralsaLio.Models
{
    public class EetResponseDetail
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public EetResponseDetail()
        {
        }

        public EetResponseDetail(int code, string message)
        {
            Code = code;
            Message = message;
        }
    }
}
