/*
 * One sign-in identity of a Graph user, read from its identities array.
 */
namespace B2CGraphClientCore
{
    public class ResultadoIdentity
    {
        public string signInType { get; set; }

        public string issuer { get; set; }

        public string issuerAssignedId { get; set; }
    }
}
