/*
 * Holds client version, online status and imid strings as settable properties.
 */
namespace PrintBusiness
{
    public class Rdata
    {

        public string clientVersion{ get; set;}

        public string onlineStatus { get; set; }

        public string imid { get; set;}
    }
}
