/*
 * What a browser change targets: HTML, JavaScript or cookies.
 */
namespace Core.ShoppingCartLogic
{
    public enum BrowserModifyType
    {
        HtmlContent,
        JavascriptContent,
        Cookies
    }
}
