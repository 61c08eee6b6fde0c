/*
 * User feedback: comment text, app instance, contact email and newsletter opt-in choice, all
 * virtual properties.
 */
namespace APICommon.Models
{
    public class Feedback
    {
        public virtual string Comments { get; set; }
        public virtual string AppInstanceID { get; set; }
        public virtual string EmailAddress { get; set; }
        public virtual bool NewsletterOptIn { get; set; }
    }
}
