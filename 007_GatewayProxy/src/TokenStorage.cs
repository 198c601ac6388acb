/*
 * Keeps one token string in a shared instance, Storage, which is read and set through the virtual
 * Token property.
 */
namespace GatewayProxy
{
    public class TokenStorage
    {
        private string _Token;
        public static readonly TokenStorage Storage = new TokenStorage();

        public virtual string Token 
        {
            get { return this._Token; }
	        set { this._Token = value; }
        }
    }
}
