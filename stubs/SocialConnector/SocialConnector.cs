// Stand-in for the SocialConnector plugin (the native share sheet): Share prints what it was handed.
namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url, string imagePath)
        {
            System.Console.WriteLine("[Share] text: " + text);
            System.Console.WriteLine("[Share] url: " + url);
            System.Console.WriteLine("[Share] image: " + imagePath);
        }
    }
}
