/*
 * Newsletter signup request: email address, name and app instance ID.
 */
namespace APICommon.Models
{
    public class NewsletterSignup
    {
        public virtual string EmailAddress { get; set; }
        public virtual string Name { get; set; }
        public virtual string AppInstanceID { get; set; }
    }
}
