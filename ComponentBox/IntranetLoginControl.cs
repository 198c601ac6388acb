using GatewayProxy;
using Model;
using ResourceIO;

namespace ComponentBox
{
    /// <summary>
    /// The sign-in dialog of the school server (the School location of Config\ResourceConfig.xml).
    /// </summary>
    public class IntranetLoginControl : LoginControl
    {
        public IntranetLoginControl()
        {
            Title = Texts.Get("IntranetLogin");
        }

        protected override UADControl CreateControl()
        {
            return new UADControl { ServiceUri = ResourceConfig.GetServerLocation(ResourceCategory.School) };
        }
    }
}
