/*
 * Carries an invoice id, its print status and a message, all as strings.
 */
namespace PrintBusiness
{
    public class Rsdata
    {
        public string invoiceId { get; set; }

        public string printStatus { get; set; }

        public string msg { get; set; }
    }
}
