/*
 * Defines two unary gRPC services that exchange protobuf messages. UniversalDashboardClientService
 * offers write, reportProgress, reportRunspace and requestFeedback, and UniversalDashboardServer
 * offers ExecuteScript, CancelJob and ShutdownServer. Within each service, static marshallers
 * convert messages to bytes and back, and static Method descriptors bind each call name to its
 * request and response marshallers. An abstract base class holds the server handlers, a client
 * class sends calls through its CallInvoker, and BindService links a handler instance to those
 * descriptors. Warnings 0414 (private field assigned but never used) and 1591 (public member
 * without XML doc) are silenced for the whole file.
 */
#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace UniversalAutomationProtocol {
  /// <summary>
  /// Listen for requests from the PowerShell client
  /// </summary>
  public static partial class UniversalDashboardClientService
  {
    /// <summary>
    /// Package-qualified service name that becomes the first segment of every call path, so write
    /// is sent as /UniversalAutomationProtocol.UniversalDashboardClientService/write. Client and
    /// server must use exactly this string, and changing it stops calls from reaching peers that
    /// still use the old name.
    /// </summary>
    static readonly string __ServiceName = "UniversalAutomationProtocol.UniversalDashboardClientService";

    /// <summary>
    /// Each marshaller pairs a serializer, ToByteArray on the message, with a deserializer, the
    /// message type's static Parser.ParseFrom. If ParseFrom fails on malformed bytes, the call
    /// fails. Static initializers run in textual order, so these fields must stay above the Method
    /// fields that read them, or those fields would capture null marshallers.
    /// </summary>
    static readonly grpc::Marshaller<global::UniversalAutomationProtocol.writeHostRequest> __Marshaller_UniversalAutomationProtocol_writeHostRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::UniversalAutomationProtocol.writeHostRequest.Parser.ParseFrom);
    /// <summary>
    /// nullMessage is the response type of write, reportProgress and reportRunspace, so all three
    /// share this one marshaller.
    /// </summary>
    static readonly grpc::Marshaller<global::UniversalAutomationProtocol.nullMessage> __Marshaller_UniversalAutomationProtocol_nullMessage = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::UniversalAutomationProtocol.nullMessage.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller used only by reportProgress.
    /// </summary>
    static readonly grpc::Marshaller<global::UniversalAutomationProtocol.reportProgressRequest> __Marshaller_UniversalAutomationProtocol_reportProgressRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::UniversalAutomationProtocol.reportProgressRequest.Parser.ParseFrom);
    /// <summary>
    /// Request marshaller used only by reportRunspace.
    /// </summary>
    static readonly grpc::Marshaller<global::UniversalAutomationProtocol.reportRunspaceRequest> __Marshaller_UniversalAutomationProtocol_reportRunspaceRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::UniversalAutomationProtocol.reportRunspaceRequest.Parser.ParseFrom);
    /// <summary>
    /// Request side of requestFeedback, the one call in this service whose response carries its own
    /// message type.
    /// </summary>
    static readonly grpc::Marshaller<global::UniversalAutomationProtocol.requestFeedbackRequest> __Marshaller_UniversalAutomationProtocol_requestFeedbackRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::UniversalAutomationProtocol.requestFeedbackRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for requestFeedback; the client uses it to read the reply and the server
    /// uses it to write the reply.
    /// </summary>
    static readonly grpc::Marshaller<global::UniversalAutomationProtocol.requestFeedbackResponse> __Marshaller_UniversalAutomationProtocol_requestFeedbackResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::UniversalAutomationProtocol.requestFeedbackResponse.Parser.ParseFrom);

    /// <summary>
    /// Unary descriptor for write: one writeHostRequest in, one nullMessage out. The client methods
    /// and BindService both reference this same instance, so the client sends, and the server
    /// matches, the method name given here.
    /// </summary>
    static readonly grpc::Method<global::UniversalAutomationProtocol.writeHostRequest, global::UniversalAutomationProtocol.nullMessage> __Method_write = new grpc::Method<global::UniversalAutomationProtocol.writeHostRequest, global::UniversalAutomationProtocol.nullMessage>(
        grpc::MethodType.Unary,
        __ServiceName,
        "write",
        __Marshaller_UniversalAutomationProtocol_writeHostRequest,
        __Marshaller_UniversalAutomationProtocol_nullMessage);

    /// <summary>
    /// Unary descriptor for reportProgress. It shares the nullMessage response marshaller with
    /// write and reportRunspace.
    /// </summary>
    static readonly grpc::Method<global::UniversalAutomationProtocol.reportProgressRequest, global::UniversalAutomationProtocol.nullMessage> __Method_reportProgress = new grpc::Method<global::UniversalAutomationProtocol.reportProgressRequest, global::UniversalAutomationProtocol.nullMessage>(
        grpc::MethodType.Unary,
        __ServiceName,
        "reportProgress",
        __Marshaller_UniversalAutomationProtocol_reportProgressRequest,
        __Marshaller_UniversalAutomationProtocol_nullMessage);

    /// <summary>
    /// Unary descriptor for reportRunspace, built the same way as the two above with its own
    /// request marshaller.
    /// </summary>
    static readonly grpc::Method<global::UniversalAutomationProtocol.reportRunspaceRequest, global::UniversalAutomationProtocol.nullMessage> __Method_reportRunspace = new grpc::Method<global::UniversalAutomationProtocol.reportRunspaceRequest, global::UniversalAutomationProtocol.nullMessage>(
        grpc::MethodType.Unary,
        __ServiceName,
        "reportRunspace",
        __Marshaller_UniversalAutomationProtocol_reportRunspaceRequest,
        __Marshaller_UniversalAutomationProtocol_nullMessage);

    /// <summary>
    /// Unary descriptor for requestFeedback. It is the only call in this service that returns data,
    /// a requestFeedbackResponse, so it needs the dedicated response marshaller.
    /// </summary>
    static readonly grpc::Method<global::UniversalAutomationProtocol.requestFeedbackRequest, global::UniversalAutomationProtocol.requestFeedbackResponse> __Method_requestFeedback = new grpc::Method<global::UniversalAutomationProtocol.requestFeedbackRequest, global::UniversalAutomationProtocol.requestFeedbackResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "requestFeedback",
        __Marshaller_UniversalAutomationProtocol_requestFeedbackRequest,
        __Marshaller_UniversalAutomationProtocol_requestFeedbackResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Finds the service by position in the file descriptor: index 0 is taken to be this service
      // and index 1 UniversalDashboardServer. If the services change order in the proto definition
      // and these indexes are not updated, each property returns the other service's descriptor.
      get { return global::UniversalAutomationProtocol.ProtocolReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of UniversalDashboardClientService</summary>
    [grpc::BindServiceMethod(typeof(UniversalDashboardClientService), "BindService")]
    public abstract partial class UniversalDashboardClientServiceBase
    {
      /// <summary>
      /// Server handler for write that a subclass overrides. The ServerCallContext argument carries
      /// this call's headers, deadline and cancellation token.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::UniversalAutomationProtocol.nullMessage> write(global::UniversalAutomationProtocol.writeHostRequest request, grpc::ServerCallContext context)
      {
        // If a subclass leaves this method alone, the call fails with status Unimplemented and an
        // empty detail, and the client receives it as an RpcException. The exception is thrown
        // directly, not returned in a faulted Task.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Handler for reportProgress; the same override rule applies.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::UniversalAutomationProtocol.nullMessage> reportProgress(global::UniversalAutomationProtocol.reportProgressRequest request, grpc::ServerCallContext context)
      {
        // Default reply when reportProgress is not overridden.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Handler for reportRunspace; the same override rule applies.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::UniversalAutomationProtocol.nullMessage> reportRunspace(global::UniversalAutomationProtocol.reportRunspaceRequest request, grpc::ServerCallContext context)
      {
        // Default reply when reportRunspace is not overridden.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Handler for requestFeedback. An override must produce a requestFeedbackResponse for the
      /// caller, unlike the other three, which reply with nullMessage.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::UniversalAutomationProtocol.requestFeedbackResponse> requestFeedback(global::UniversalAutomationProtocol.requestFeedbackRequest request, grpc::ServerCallContext context)
      {
        // Default reply when requestFeedback is not overridden.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for UniversalDashboardClientService</summary>
    public partial class UniversalDashboardClientServiceClient : grpc::ClientBase<UniversalDashboardClientServiceClient>
    {
      /// <summary>Creates a new client for UniversalDashboardClientService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public UniversalDashboardClientServiceClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for UniversalDashboardClientService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public UniversalDashboardClientServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected UniversalDashboardClientServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected UniversalDashboardClientServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Convenience overload that packs the optional headers, deadline and cancellation token into
      /// CallOptions and forwards to the next overload. A null deadline sets no time limit on the
      /// call.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage write(global::UniversalAutomationProtocol.writeHostRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Every convenience overload in this class forwards this way, so per-call settings are
        // handled in one place.
        return write(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Blocking form of write that takes prepared CallOptions.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage write(global::UniversalAutomationProtocol.writeHostRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the server replies, and throws RpcException on any
        // non-OK status. The null host makes the call go to the channel's own target.
        return CallInvoker.BlockingUnaryCall(__Method_write, null, options, request);
      }
      /// <summary>
      /// Asynchronous write that returns at once. The returned AsyncUnaryCall exposes
      /// ResponseAsync, and disposing it before completion cancels the call.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> writeAsync(global::UniversalAutomationProtocol.writeHostRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Bundles the optional arguments into CallOptions, as the blocking overload does.
        return writeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Asynchronous write that takes prepared CallOptions.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> writeAsync(global::UniversalAutomationProtocol.writeHostRequest request, grpc::CallOptions options)
      {
        // Starts the call without waiting. Failures appear when ResponseAsync is awaited, not
        // here.
        return CallInvoker.AsyncUnaryCall(__Method_write, null, options, request);
      }
      /// <summary>
      /// Blocking reportProgress using loose call settings.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage reportProgress(global::UniversalAutomationProtocol.reportProgressRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return reportProgress(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Blocking reportProgress that takes prepared CallOptions.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage reportProgress(global::UniversalAutomationProtocol.reportProgressRequest request, grpc::CallOptions options)
      {
        // Waits for the nullMessage reply, using the reportProgress descriptor.
        return CallInvoker.BlockingUnaryCall(__Method_reportProgress, null, options, request);
      }
      /// <summary>
      /// Asynchronous reportProgress using loose call settings.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> reportProgressAsync(global::UniversalAutomationProtocol.reportProgressRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return reportProgressAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Asynchronous reportProgress that takes prepared CallOptions.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> reportProgressAsync(global::UniversalAutomationProtocol.reportProgressRequest request, grpc::CallOptions options)
      {
        // Returns an AsyncUnaryCall whose ResponseAsync completes when the server replies.
        return CallInvoker.AsyncUnaryCall(__Method_reportProgress, null, options, request);
      }
      /// <summary>
      /// Blocking reportRunspace using loose call settings.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage reportRunspace(global::UniversalAutomationProtocol.reportRunspaceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return reportRunspace(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Blocking reportRunspace that takes prepared CallOptions.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage reportRunspace(global::UniversalAutomationProtocol.reportRunspaceRequest request, grpc::CallOptions options)
      {
        // Waits for the nullMessage reply, using the reportRunspace descriptor.
        return CallInvoker.BlockingUnaryCall(__Method_reportRunspace, null, options, request);
      }
      /// <summary>
      /// Asynchronous reportRunspace using loose call settings.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> reportRunspaceAsync(global::UniversalAutomationProtocol.reportRunspaceRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return reportRunspaceAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Asynchronous reportRunspace that takes prepared CallOptions.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> reportRunspaceAsync(global::UniversalAutomationProtocol.reportRunspaceRequest request, grpc::CallOptions options)
      {
        // Starts the call and returns at once.
        return CallInvoker.AsyncUnaryCall(__Method_reportRunspace, null, options, request);
      }
      /// <summary>
      /// Blocking requestFeedback that returns the server's requestFeedbackResponse.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.requestFeedbackResponse requestFeedback(global::UniversalAutomationProtocol.requestFeedbackRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return requestFeedback(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Blocking requestFeedback that takes prepared CallOptions.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.requestFeedbackResponse requestFeedback(global::UniversalAutomationProtocol.requestFeedbackRequest request, grpc::CallOptions options)
      {
        // Waits until the server sends its response. With no deadline and no cancellation token
        // set, it waits as long as the server takes.
        return CallInvoker.BlockingUnaryCall(__Method_requestFeedback, null, options, request);
      }
      /// <summary>
      /// Asynchronous requestFeedback; await ResponseAsync to get the requestFeedbackResponse.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.requestFeedbackResponse> requestFeedbackAsync(global::UniversalAutomationProtocol.requestFeedbackRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return requestFeedbackAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Asynchronous requestFeedback that takes prepared CallOptions.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.requestFeedbackResponse> requestFeedbackAsync(global::UniversalAutomationProtocol.requestFeedbackRequest request, grpc::CallOptions options)
      {
        // Returns an AsyncUnaryCall that yields the requestFeedbackResponse.
        return CallInvoker.AsyncUnaryCall(__Method_requestFeedback, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override UniversalDashboardClientServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it builds a copy with changed configuration, such as through
        // WithHost. Returning this type means the copy still has these typed call methods.
        return new UniversalDashboardClientServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(UniversalDashboardClientServiceBase serviceImpl)
    {
      // Registers all four handlers under their descriptors, and the order of the AddMethod calls
      // does not change routing. serviceImpl must not be null here: each method group needs an
      // instance to build its delegate, so a null fails instead of registering anything.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_write, serviceImpl.write)
          .AddMethod(__Method_reportProgress, serviceImpl.reportProgress)
          .AddMethod(__Method_reportRunspace, serviceImpl.reportRunspace)
          .AddMethod(__Method_requestFeedback, serviceImpl.requestFeedback).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, UniversalDashboardClientServiceBase serviceImpl)
    {
      // With a null serviceImpl, the binder receives only the descriptors and no handlers, which
      // lets a framework that reads the BindServiceMethod attribute discover the calls. With an
      // instance, each virtual method is wrapped in a UnaryServerMethod delegate, so a subclass
      // override is what runs.
      serviceBinder.AddMethod(__Method_write, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::UniversalAutomationProtocol.writeHostRequest, global::UniversalAutomationProtocol.nullMessage>(serviceImpl.write));
      // Binds reportProgress under the same null rule.
      serviceBinder.AddMethod(__Method_reportProgress, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::UniversalAutomationProtocol.reportProgressRequest, global::UniversalAutomationProtocol.nullMessage>(serviceImpl.reportProgress));
      // Binds reportRunspace under the same null rule.
      serviceBinder.AddMethod(__Method_reportRunspace, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::UniversalAutomationProtocol.reportRunspaceRequest, global::UniversalAutomationProtocol.nullMessage>(serviceImpl.reportRunspace));
      // Binds requestFeedback, the one delegate here whose response type is not nullMessage.
      serviceBinder.AddMethod(__Method_requestFeedback, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::UniversalAutomationProtocol.requestFeedbackRequest, global::UniversalAutomationProtocol.requestFeedbackResponse>(serviceImpl.requestFeedback));
    }

  }
  /// <summary>
  /// Server service to receive script requests
  /// </summary>
  public static partial class UniversalDashboardServer
  {
    /// <summary>
    /// Call paths take the form
    /// /UniversalAutomationProtocol.UniversalDashboardServer/ExecuteScript. Each static class has
    /// its own private __ServiceName, so this field does not clash with the one above.
    /// </summary>
    static readonly string __ServiceName = "UniversalAutomationProtocol.UniversalDashboardServer";

    /// <summary>
    /// Request marshaller for ExecuteScript, built from ToByteArray and ParseFrom like those above.
    /// </summary>
    static readonly grpc::Marshaller<global::UniversalAutomationProtocol.executeScriptRequest> __Marshaller_UniversalAutomationProtocol_executeScriptRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::UniversalAutomationProtocol.executeScriptRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller for ExecuteScript, the only call in this service that returns a message
    /// other than nullMessage.
    /// </summary>
    static readonly grpc::Marshaller<global::UniversalAutomationProtocol.executeScriptResponse> __Marshaller_UniversalAutomationProtocol_executeScriptResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::UniversalAutomationProtocol.executeScriptResponse.Parser.ParseFrom);
    /// <summary>
    /// Private fields are scoped to their class, so this service needs its own nullMessage
    /// marshaller. It serves both directions of CancelJob and ShutdownServer.
    /// </summary>
    static readonly grpc::Marshaller<global::UniversalAutomationProtocol.nullMessage> __Marshaller_UniversalAutomationProtocol_nullMessage = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::UniversalAutomationProtocol.nullMessage.Parser.ParseFrom);

    /// <summary>
    /// Unary descriptor for ExecuteScript: an executeScriptRequest in, an executeScriptResponse
    /// out.
    /// </summary>
    static readonly grpc::Method<global::UniversalAutomationProtocol.executeScriptRequest, global::UniversalAutomationProtocol.executeScriptResponse> __Method_ExecuteScript = new grpc::Method<global::UniversalAutomationProtocol.executeScriptRequest, global::UniversalAutomationProtocol.executeScriptResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ExecuteScript",
        __Marshaller_UniversalAutomationProtocol_executeScriptRequest,
        __Marshaller_UniversalAutomationProtocol_executeScriptResponse);

    /// <summary>
    /// Unary descriptor for CancelJob, which uses nullMessage as both request and response type.
    /// </summary>
    static readonly grpc::Method<global::UniversalAutomationProtocol.nullMessage, global::UniversalAutomationProtocol.nullMessage> __Method_CancelJob = new grpc::Method<global::UniversalAutomationProtocol.nullMessage, global::UniversalAutomationProtocol.nullMessage>(
        grpc::MethodType.Unary,
        __ServiceName,
        "CancelJob",
        __Marshaller_UniversalAutomationProtocol_nullMessage,
        __Marshaller_UniversalAutomationProtocol_nullMessage);

    /// <summary>
    /// Unary descriptor for ShutdownServer, which has the same nullMessage shape as CancelJob; only
    /// the method name tells the two apart on the wire.
    /// </summary>
    static readonly grpc::Method<global::UniversalAutomationProtocol.nullMessage, global::UniversalAutomationProtocol.nullMessage> __Method_ShutdownServer = new grpc::Method<global::UniversalAutomationProtocol.nullMessage, global::UniversalAutomationProtocol.nullMessage>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ShutdownServer",
        __Marshaller_UniversalAutomationProtocol_nullMessage,
        __Marshaller_UniversalAutomationProtocol_nullMessage);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Second service in the file descriptor; this depends on the declaration order described for
      // Services[0].
      get { return global::UniversalAutomationProtocol.ProtocolReflection.Descriptor.Services[1]; }
    }

    /// <summary>Base class for server-side implementations of UniversalDashboardServer</summary>
    [grpc::BindServiceMethod(typeof(UniversalDashboardServer), "BindService")]
    public abstract partial class UniversalDashboardServerBase
    {
      /// <summary>
      /// Server handler for ExecuteScript that a subclass overrides to return an
      /// executeScriptResponse.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::UniversalAutomationProtocol.executeScriptResponse> ExecuteScript(global::UniversalAutomationProtocol.executeScriptRequest request, grpc::ServerCallContext context)
      {
        // When ExecuteScript is not overridden, the caller gets status Unimplemented with an empty
        // detail.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Handler for CancelJob. The request type is nullMessage, so any per-call information must
      /// come from the ServerCallContext or from state the subclass holds.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::UniversalAutomationProtocol.nullMessage> CancelJob(global::UniversalAutomationProtocol.nullMessage request, grpc::ServerCallContext context)
      {
        // Default reply when CancelJob is not overridden.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Handler for ShutdownServer. Nothing in this class enforces what it does; that is left to
      /// the override.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::UniversalAutomationProtocol.nullMessage> ShutdownServer(global::UniversalAutomationProtocol.nullMessage request, grpc::ServerCallContext context)
      {
        // Default reply when ShutdownServer is not overridden.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for UniversalDashboardServer</summary>
    public partial class UniversalDashboardServerClient : grpc::ClientBase<UniversalDashboardServerClient>
    {
      /// <summary>Creates a new client for UniversalDashboardServer</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public UniversalDashboardServerClient(grpc::Channel channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for UniversalDashboardServer that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public UniversalDashboardServerClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected UniversalDashboardServerClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected UniversalDashboardServerClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Blocking ExecuteScript using loose call settings; it returns the executeScriptResponse.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.executeScriptResponse ExecuteScript(global::UniversalAutomationProtocol.executeScriptRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Bundles headers, deadline and token into CallOptions.
        return ExecuteScript(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Blocking ExecuteScript that takes prepared CallOptions.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.executeScriptResponse ExecuteScript(global::UniversalAutomationProtocol.executeScriptRequest request, grpc::CallOptions options)
      {
        // Blocks until the server finishes the request, or until the deadline or cancellation ends
        // the call with an RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_ExecuteScript, null, options, request);
      }
      /// <summary>
      /// Asynchronous ExecuteScript, which keeps the calling thread free while the call runs.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.executeScriptResponse> ExecuteScriptAsync(global::UniversalAutomationProtocol.executeScriptRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return ExecuteScriptAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Asynchronous ExecuteScript that takes prepared CallOptions.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.executeScriptResponse> ExecuteScriptAsync(global::UniversalAutomationProtocol.executeScriptRequest request, grpc::CallOptions options)
      {
        // Returns at once; ResponseAsync yields the executeScriptResponse or faults with the
        // call's status.
        return CallInvoker.AsyncUnaryCall(__Method_ExecuteScript, null, options, request);
      }
      /// <summary>
      /// Blocking CancelJob using loose call settings.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage CancelJob(global::UniversalAutomationProtocol.nullMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return CancelJob(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Blocking CancelJob that takes prepared CallOptions.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage CancelJob(global::UniversalAutomationProtocol.nullMessage request, grpc::CallOptions options)
      {
        // Sends a nullMessage and waits for the nullMessage reply.
        return CallInvoker.BlockingUnaryCall(__Method_CancelJob, null, options, request);
      }
      /// <summary>
      /// Asynchronous CancelJob using loose call settings.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> CancelJobAsync(global::UniversalAutomationProtocol.nullMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return CancelJobAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Asynchronous CancelJob that takes prepared CallOptions.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> CancelJobAsync(global::UniversalAutomationProtocol.nullMessage request, grpc::CallOptions options)
      {
        // Starts the CancelJob call and returns at once.
        return CallInvoker.AsyncUnaryCall(__Method_CancelJob, null, options, request);
      }
      /// <summary>
      /// Blocking ShutdownServer using loose call settings.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage ShutdownServer(global::UniversalAutomationProtocol.nullMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return ShutdownServer(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Blocking ShutdownServer that takes prepared CallOptions.
      /// </summary>
      public virtual global::UniversalAutomationProtocol.nullMessage ShutdownServer(global::UniversalAutomationProtocol.nullMessage request, grpc::CallOptions options)
      {
        // Waits for the server's reply. If the server stops before replying, the call can end with
        // a non-OK status, which surfaces as RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_ShutdownServer, null, options, request);
      }
      /// <summary>
      /// Asynchronous ShutdownServer using loose call settings.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> ShutdownServerAsync(global::UniversalAutomationProtocol.nullMessage request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Forwards to the CallOptions overload.
        return ShutdownServerAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Asynchronous ShutdownServer that takes prepared CallOptions.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::UniversalAutomationProtocol.nullMessage> ShutdownServerAsync(global::UniversalAutomationProtocol.nullMessage request, grpc::CallOptions options)
      {
        // Starts the ShutdownServer call and returns at once.
        return CallInvoker.AsyncUnaryCall(__Method_ShutdownServer, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override UniversalDashboardServerClient NewInstance(ClientBaseConfiguration configuration)
      {
        // Lets ClientBase build reconfigured copies that keep this client type, as in the other
        // service.
        return new UniversalDashboardServerClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(UniversalDashboardServerBase serviceImpl)
    {
      // Builds a definition with the three handlers. As with the other service, this overload
      // requires a non-null serviceImpl.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_ExecuteScript, serviceImpl.ExecuteScript)
          .AddMethod(__Method_CancelJob, serviceImpl.CancelJob)
          .AddMethod(__Method_ShutdownServer, serviceImpl.ShutdownServer).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, UniversalDashboardServerBase serviceImpl)
    {
      // A null serviceImpl registers the descriptor with no handler; otherwise ExecuteScript is
      // wrapped as a UnaryServerMethod delegate.
      serviceBinder.AddMethod(__Method_ExecuteScript, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::UniversalAutomationProtocol.executeScriptRequest, global::UniversalAutomationProtocol.executeScriptResponse>(serviceImpl.ExecuteScript));
      // Binds CancelJob with nullMessage as both the request and the response type.
      serviceBinder.AddMethod(__Method_CancelJob, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::UniversalAutomationProtocol.nullMessage, global::UniversalAutomationProtocol.nullMessage>(serviceImpl.CancelJob));
      // Binds ShutdownServer; the null rule is the same as for the two lines above.
      serviceBinder.AddMethod(__Method_ShutdownServer, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::UniversalAutomationProtocol.nullMessage, global::UniversalAutomationProtocol.nullMessage>(serviceImpl.ShutdownServer));
    }

  }
}
#endregion
