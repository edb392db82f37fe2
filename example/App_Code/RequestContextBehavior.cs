// The host's part for the .svc: gives each service operation the ASP.NET context of its request, as SharePoint's hosting does.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;

namespace Example.Hosting
{
    /// <summary>
    /// Mono runs WCF without ASP.NET compatibility: an operation runs on a thread of its own while
    /// the request's thread waits, and HttpContext.Current is null there. Mono's request context
    /// holds the waiting request's HttpContext; this sets it as current for the operation's call.
    /// </summary>
    public class RequestContextBehavior : IServiceBehavior, ICallContextInitializer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            foreach (ChannelDispatcher channelDispatcher in serviceHostBase.ChannelDispatchers)
            {
                foreach (EndpointDispatcher endpoint in channelDispatcher.Endpoints)
                {
                    foreach (DispatchOperation operation in endpoint.DispatchRuntime.Operations)
                    {
                        operation.CallContextInitializers.Add(this);
                    }
                }
            }
        }

        public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
        {
            HttpContext previous = HttpContext.Current;
            // Mono's HttpRequestContext.Context is an AspNetHttpContextInfo whose Source is the HttpContext.
            RequestContext request = OperationContext.Current.RequestContext;
            object info = request.GetType().GetProperty("Context", Members)?.GetValue(request, null);
            var context = info?.GetType().GetProperty("Source", Members)?.GetValue(info, null) as HttpContext;
            if (context != null)
            {
                HttpContext.Current = context;
            }
            return previous;
        }

        public void AfterInvoke(object correlationState)
        {
            HttpContext.Current = (HttpContext)correlationState;
        }
    }

    /// <summary>Lets web.config add the behavior to the services.</summary>
    public class RequestContextElement : BehaviorExtensionElement
    {
        public override Type BehaviorType
        {
            get { return typeof(RequestContextBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new RequestContextBehavior();
        }
    }
}
