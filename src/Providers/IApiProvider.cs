/*
 * Declares async get and post calls on a url that return type T; headers default to null.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

namespace RallaTec.Providers
{
    public interface IApiProvider
    {
        Task<T> GetAsync<T>(string url, Dictionary<string,string> headers = null);

        Task<T> PostAsync<T, TR>(string url, TR body, Dictionary<string,string> headers = null);
    }
}
