// Stand-in for SHDocVw.WebBrowser (Internet Explorer's ActiveX browser interface): only a cast target.
namespace SHDocVw
{
    public interface WebBrowser
    {
    }
}
