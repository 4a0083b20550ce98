/*
 * Holds a guid string paired with a data string, both freely settable.
 */
namespace PrintBusiness
{
    public class ReportStatusClass
    {
        public string guid { get; set; } 

        public string data { get; set; }
    }
}
