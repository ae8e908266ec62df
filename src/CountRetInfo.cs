/*
 * Flat record that ConvertToResult fills from a Graph user: the id, display name, extension
 * attributes and up to two sign-in names used in reports.
 */
namespace B2CGraphClientCore
{
    public class CountRetInfo
    {
        public string id { get; set; }
        public string displayName { get; set; }

        public string tenant { get; set; }

        public string permisoCliente { get; set; }

        public string rolTms { get; set; }

        public string menuTms { get; set; }

        public string menuTms2 { get; set; }

        public string login1 { get; set; }

        public string login2 { get; set; }
    }
}
