/*
 * Saves and loads a state object of type T.
 */
namespace Core.ThirdPartyAPI
{
    public interface IStateManager<T>
    {
        bool SaveState(T state);
        T LoadState();
    }
    
}
