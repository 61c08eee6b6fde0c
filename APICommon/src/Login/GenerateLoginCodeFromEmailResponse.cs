/*
 * Defines the outcomes of generating a login code from an email, with Failed at zero.
 */
namespace APICommon.Login
{    
    [System.Serializable]
    public enum GenerateLoginCodeFromEmailResponse
    {
        Failed = 0,
        New = 1,        
        ExistingSameEmail = 2,
        ExistingDifferentEmail = 3
    }  
}
