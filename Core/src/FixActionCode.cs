/*
 * Fix progress codes: started, action, finished.
 */
namespace Core
{
    public enum FixActionCode
    {
        Started,
        Action, 
        Finished
    }
}
