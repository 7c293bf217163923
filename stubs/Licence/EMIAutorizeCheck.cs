// Stand-in for the licence service, which can't be reached here: it always refuses.
namespace WelviVio.LIB
{
    public enum EMIModuleType
    {
        SPRINKLER_TOOLS
    }

    public static class EMIAutorizeCheck
    {
        public static bool IsEmiAuthorizeOk(EMIModuleType module) => false;
    }
}
