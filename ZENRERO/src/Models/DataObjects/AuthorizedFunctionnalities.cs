/*
 * Holds an id, a key and a nullable flag, without JSON names.
 */
namespace ZENRERO.Models.DataObjects
{
    public class AuthorizedFunctionnalities
    {
        public string Id { get; set; }

        public string Key { get; set; }

        public bool? OnlyAdmin { get; set; }
    }



}
