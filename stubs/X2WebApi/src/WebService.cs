// Stand-in for the instrument maker's web API client (not served). WebService<T> turns each call of a
// service contract into an HTTP POST of XML to "<address>/<contract>/<method>" and reads the XML answer
// back; whatever listens at the address given (a setting of the program) answers. Failures surface as
// the exceptions a WCF client raises: CommunicationException, FaultException and TimeoutException.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace RaySafe.X2.WebAPI.Client
{
    public sealed class WebService<T> where T : class
    {
        private const int timeoutMilliseconds = 10000;
        private readonly string address;

        public WebService(string address)
        {
            this.address = address;
        }

        public TResult Call<TResult>(Func<T, TResult> call)
        {
            return call(CreateChannel());
        }

        public void Call(Action<T> call)
        {
            call(CreateChannel());
        }

        private T CreateChannel()
        {
            return (T)new HttpChannel(address, timeoutMilliseconds).GetTransparentProxy();
        }

        private sealed class HttpChannel : RealProxy
        {
            private readonly string address;
            private readonly int timeout;

            public HttpChannel(string address, int timeout) : base(typeof(T))
            {
                this.address = address;
                this.timeout = timeout;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                try
                {
                    var result = Send((MethodInfo)call.MethodBase, call.InArgs);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (Exception e)
                {
                    return new ReturnMessage(e, call);
                }
            }

            private object Send(MethodInfo method, object[] args)
            {
                if (string.IsNullOrEmpty(address))
                    throw new CommunicationException("No web service address is set.");

                var uri = address.TrimEnd('/') + "/" + typeof(T).Name + "/" + method.Name;
                var request = WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.Timeout = timeout;

                var parameterTypes = Array.ConvertAll(method.GetParameters(), p => p.ParameterType);
                try
                {
                    using (var body = request.GetRequestStream())
                        new DataContractSerializer(typeof(object[]), parameterTypes).WriteObject(body, args);

                    using (var response = request.GetResponse())
                    using (var stream = response.GetResponseStream())
                    {
                        if (method.ReturnType == typeof(void))
                            return null;
                        return new DataContractSerializer(method.ReturnType).ReadObject(stream);
                    }
                }
                catch (WebException e) when (e.Status == WebExceptionStatus.Timeout)
                {
                    throw new TimeoutException(e.Message, e);
                }
                catch (WebException e) when (e.Response is HttpWebResponse http && (int)http.StatusCode >= 500)
                {
                    using (var reader = new StreamReader(http.GetResponseStream()))
                        throw new FaultException(reader.ReadToEnd());
                }
                catch (WebException e)
                {
                    throw new CommunicationException(e.Message, e);
                }
                catch (SerializationException e)
                {
                    throw new CommunicationException(e.Message, e);
                }
            }
        }
    }
}
