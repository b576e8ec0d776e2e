// Stand-in for the PSXDTV application.
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using System.Xml.Serialization;
using daldenia.PSXDTV.CoopService;

class Program
{
  static void Main(string[] args)
  {
    // Main blocks on this event until a terminate request with appTerminate true arrives; a
    // terminate with appTerminate false is only logged and the host keeps running.
    var terminated = new ManualResetEvent(false);
    var service = new CooperationService();
    service.OnStartupRequest = (view, o) => Console.WriteLine($"startup {view} at {o.BoundsData.X},{o.BoundsData.Y} " +
      $"{o.BoundsData.Width}x{o.BoundsData.Height} {o.ServiceSpecType} network {o.NetworkID} service {o.ServiceID} " +
      $"number {o.ThreeDigitNumber}-{o.BranchNumber} remote {o.RemoteControlNumber}");
    service.OnTerminateRequest = (appTerminate, force) =>
    {
      Console.WriteLine($"terminate {appTerminate} force {force}");
      if (appTerminate)
        terminated.Set();
    };
    // Each live-events query rereads and deserializes the XML file named by the first command-line
    // argument, so edits to that file show up on the next query, and a missing argument or bad
    // file throws inside the handler.
    service.OnQueryLiveEvents = () =>
      (EventData[])new XmlSerializer(typeof(EventData[])).Deserialize(new StringReader(File.ReadAllText(args[0])));

    var host = new ServiceHost(service);
    host.AddServiceEndpoint(typeof(ICooperationService), new NetNamedPipeBinding { TransferMode = TransferMode.Streamed }, CooperationService.Address);
    // Puts server exception details into the faults sent back to clients.
    host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
    host.Open();
    Console.WriteLine("listening");
    // The host serves requests on its own threads while the main thread waits here; the terminate
    // handler sets the event from a service thread.
    terminated.WaitOne();
    host.Close();
  }
}
