/*
 * Opens four WCF services on one port and keeps the process alive so they can answer. Main hands
 * each service class and its contract to Open, which builds a ServiceHost with one
 * BasicHttpBinding endpoint at an address named after the class. Open then changes the contract
 * before opening the host. Operations whose synchronous method returns Task<T> get a
 * TaskResultBehavior, and operations that declare known types get a KnownTypesSerializerBehavior
 * in place of the stock serializer behavior. These changes have to come before host.Open, because
 * the host reads the operation behaviors when it opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Threading.Tasks;

namespace AccAllService.Host
{
    /// <summary>
    /// Hosts the four services with BasicHttpBinding at http://127.0.0.1:port/Class.svc, the port
    /// from the command line (8733 when none is given), until the process is stopped.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8733";
            var hosts = new[]
            {
                Open(typeof(AccLogin), typeof(IAccLogin), port),
                Open(typeof(AccCoding), typeof(IAccCoding), port),
                Open(typeof(AccCustRep), typeof(IAccCustRep), port),
                Open(typeof(CookieManagmentService), typeof(ICookieManagmentService), port),
            };
            Console.WriteLine("AccAllService listening on http://127.0.0.1:" + port + "/");
            // Blocks the main thread for good while the opened hosts handle requests on other
            // threads.
            Thread.Sleep(Timeout.Infinite);
            // Keeps the hosts referenced through the endless sleep so they stay reachable.
            GC.KeepAlive(hosts);
        }

        public static ServiceHost Open(Type service, Type contract, string port)
        {
            var host = new ServiceHost(service);
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            ServiceEndpoint endpoint = host.AddServiceEndpoint(contract, binding, "http://127.0.0.1:" + port + "/" + service.Name + ".svc");
            // Each operation is checked on its own. A method returning Task<DocumentViewModel>
            // gets a behavior for DocumentViewModel, while one returning string or a plain Task is
            // left as it is.
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                Type returned = operation.SyncMethod.ReturnType;
                if (returned.IsGenericType && returned.GetGenericTypeDefinition() == typeof(Task<>))
                    operation.Behaviors.Add(new TaskResultBehavior(returned.GetGenericArguments()[0]));
            }
            KnownTypesSerializerBehavior.Apply(endpoint.Contract);
            // If Open throws, the exception leaves Main, and hosts later in the array are never
            // opened.
            host.Open();
            return host;
        }
    }

    /// <summary>
    /// Mono's WCF sends a Task&lt;T&gt; result as an empty Task object: this waits for the task and
    /// answers with its Result, the reply body typed T.
    /// </summary>
    public class TaskResultBehavior : IOperationBehavior, IOperationInvoker
    {
        private readonly Type resultType;
        /// <summary>
        /// Holds the invoker WCF built for the operation, captured in ApplyDispatchBehavior.
        /// AllocateInputs and Invoke use it, so they work only after that call, and each instance
        /// serves one operation.
        /// </summary>
        private IOperationInvoker inner;

        public TaskResultBehavior(Type resultType)
        {
            this.resultType = resultType;
        }

        public void AddBindingParameters(OperationDescription operation, BindingParameterCollection parameters) { }
        public void ApplyClientBehavior(OperationDescription operation, ClientOperation client) { }
        public void Validate(OperationDescription operation)
        {
            // Messages[1] is the reply message. Declaring its return value as T makes the
            // serializer write the task's result rather than the Task object.
            operation.Messages[1].Body.ReturnValue.Type = resultType;
        }

        public void ApplyDispatchBehavior(OperationDescription operation, DispatchOperation dispatch)
        {
            inner = dispatch.Invoker;
            dispatch.Invoker = this;
        }

        public object[] AllocateInputs() { return inner.AllocateInputs(); }
        /// <summary>
        /// Returning true makes the dispatcher call Invoke, so the throwing InvokeBegin and
        /// InvokeEnd are not used.
        /// </summary>
        public bool IsSynchronous { get { return true; } }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            var task = (Task)inner.Invoke(instance, inputs, out outputs);
            // Blocks the request thread until the task ends. A faulted or cancelled task makes
            // Wait throw an AggregateException, which goes back to the dispatcher.
            task.Wait();
            // Reads Result by reflection because T is known only at run time; a Task<int> finished
            // with 5 yields a boxed 5.
            return task.GetType().GetProperty("Result").GetValue(task, null);
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Mono's formatter gives the serializer an operation's known types ([ServiceKnownType]) only
    /// for async operations: this serializer behavior adds them for the others, on the host's
    /// endpoints and on a client's.
    /// </summary>
    public class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public KnownTypesSerializerBehavior(OperationDescription operation, DataContractFormatAttribute format) : base(operation, format)
        {
            this.operation = operation;
        }

        public static void Apply(ContractDescription contract)
        {
            // Operations without known types keep the stock behavior. ListOfDocumentForDescktop,
            // which names PagedList<DocumentViewModel>, is one that gets replaced.
            foreach (OperationDescription operation in contract.Operations.Where(o => o.KnownTypes.Count > 0))
            {
                // Remove returns the removed behavior, or null when there was none. When one was
                // present, its format attribute, and with it the message style, carries over.
                DataContractSerializerOperationBehavior serializer = operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation, serializer == null ? new DataContractFormatAttribute() : serializer.DataContractFormatAttribute));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // A null list from the caller counts as empty, and Union adds the operation's known
            // types without duplicates.
            return base.CreateSerializer(type, name, ns, (knownTypes ?? new Type[0]).Union(operation.KnownTypes).ToList());
        }
    }
}
