/*
 * Plain holder for an email's recipient, copy recipient, subject and body.
 */
namespace ralsaLio.Utils
{
    public class EmailContainer
    {
        public string To { get; set; }
        public string Cc { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
