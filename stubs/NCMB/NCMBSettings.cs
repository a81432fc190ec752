// Stand-in for the NCMB SDK's NCMBSettings: ResetInitFlg makes the in-process store read its file again on the next request.
namespace NCMB
{
    public static class NCMBSettings
    {
        public static void ResetInitFlg()
        {
            NCMBStore.Reset();
        }
    }
}
