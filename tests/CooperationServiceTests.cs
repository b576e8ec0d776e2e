/*
 * Hosts one shared CooperationService on a streamed named-pipe endpoint, opened once in the static
 * constructor, and calls it through client channels to check that requests reach the handler
 * delegates and that results come back. Because that instance is static and shared, each test
 * assigns the handler it needs just before calling. Tests of missing or failing handlers use fresh
 * instances called directly and expect CooperationException.
 */
using System;
using System.ServiceModel;
using System.Threading;
using daldenia.PSXDTV.CoopService;
using Xunit;

public class CooperationServiceTests
{
  static CooperationService Service = new CooperationService();
  static NetNamedPipeBinding Binding = new NetNamedPipeBinding { TransferMode = TransferMode.Streamed };

  static CooperationServiceTests()
  {
    var host = new ServiceHost(Service);
    host.AddServiceEndpoint(typeof(ICooperationService), Binding, CooperationService.Address);
    host.Open();
  }

  static ICooperationService Client()
  {
    Thread.Sleep(100);
    return ChannelFactory<ICooperationService>.CreateChannel(Binding, new EndpointAddress(CooperationService.Address));
  }

  [Fact]
  public void StartupRequestReachesHandler()
  {
    var option = new StartupOption { ServiceSpecType = ServiceSpecType.Tdn, ThreeDigitNumber = 101, BranchNumber = 1,
      BoundsData = { X = 10, Y = 20, Width = 640, Height = 480 } };
    object got = null;
    // Storing both arguments as one tuple lets a single assertion check them together.
    Service.OnStartupRequest = (view, o) => got = (view, o);
    Client().StartupRequest(ViewType.Epg, option);
    Assert.Equal((ViewType.Epg, option), got);
  }

  [Fact]
  public void QueryLiveEventsReturnsHandlerEvents()
  {
    var start = new DateTime(2026, 12, 11, 19, 0, 0);
    var events = new[] {
      new EventData { ThreeDigitNumber = 101, EventName = "News", StartTime = start },
      new EventData { ThreeDigitNumber = 4, EventName = "Drama", EndTime = start } };
    Service.OnQueryLiveEvents = () => events;
    Assert.Equal(events, Client().QueryLiveEvents());
  }

  [Fact]
  public void TerminateReachesHandler()
  {
    object got = null;
    Service.OnTerminateRequest = (appTerminate, force) => got = (appTerminate, force);
    Client().Terminate(true, false);
    Assert.Equal((true, false), got);
  }

  [Fact]
  public void UnhandledOperationsFault()
  {
    var service = new CooperationService();
    foreach (Action call in new Action[] { () => service.StartupRequest(ViewType.Epg, default),
      () => service.Terminate(true, true), () => service.QueryLiveEvents() })
      Assert.Equal("operation not handled", Assert.Throws<CooperationException>(call).Message);
  }

  [Fact]
  public void HandlerFailuresBecomeCooperationExceptions()
  {
    // A plain exception thrown by a handler surfaces as a CooperationException that carries the
    // same message.
    var service = new CooperationService { OnQueryLiveEvents = () => throw new Exception("no tuner") };
    Assert.Equal("no tuner", Assert.Throws<CooperationException>(() => service.QueryLiveEvents()).Message);
    var own = new CooperationException("busy");
    // The parameterless anonymous delegate fits the two-argument handler type. The test then
    // checks that a CooperationException thrown by a handler reaches the caller as that same
    // instance.
    service.OnTerminateRequest = delegate { throw own; };
    Assert.Same(own, Assert.Throws<CooperationException>(() => service.Terminate(true, false)));
  }
}
