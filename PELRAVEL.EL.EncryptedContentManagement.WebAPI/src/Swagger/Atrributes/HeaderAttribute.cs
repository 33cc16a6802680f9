/*
 * Declares a request header to document in Swagger on a controller class or action method.
 * AllowMultiple lets several headers stack, and IsRequired defaults to false.
 */
namespace PELRAVEL.EL.EncryptedContentManagement.WebAPI.Swagger.Atrributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string key, bool isRequired = false)
        {
            Key = key;
            IsRequired = isRequired;
        }

        public string Key { get; }
        public bool IsRequired { get; }
    }
}
