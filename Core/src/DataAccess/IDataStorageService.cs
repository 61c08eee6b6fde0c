/*
 * Stores and retrieves objects of any type by key with an encryption phrase.
 */
namespace Core.DataAccess
{
    public interface IDataStorageService
    {
        bool StoreObject<T>(T objectToSave, string key, string encryptionPhrase);
        T RetrieveObject<T>(string key, string encryptionPhrase);
    }
}
