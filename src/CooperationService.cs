using System;
using System.ServiceModel;

namespace daldenia.PSXDTV.CoopService
{
  /// <summary>
  /// One instance serves every call because of the Single instance mode, so the handler delegates
  /// assigned on that object apply to all clients and persist between calls.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
  public class CooperationService : ICooperationService
  {
    public const string Address = "net.pipe://localhost/velromex/PureSpace/PSXDTV/coop";

    /// <summary>
    /// The hosting code assigns these handlers, and each operation forwards to one of them. While a
    /// handler is still null, its operation fails with a CooperationException reading "operation
    /// not handled" rather than doing nothing.
    /// </summary>
    public Action<ViewType, StartupOption> OnStartupRequest;
    public Action<bool, bool>              OnTerminateRequest;
    public Func<EventData[]>               OnQueryLiveEvents;

    public void StartupRequest(ViewType viewType, StartupOption startupOption)
    {
      try
      {
        if (OnStartupRequest != null)
        {
          OnStartupRequest(viewType, startupOption);
        }
        else
          throw new CooperationException("operation not handled");
      }
      catch (Exception ex)
      {
        // A CooperationException, including the "operation not handled" thrown inside the try, is
        // rethrown unchanged. Any other handler exception becomes a CooperationException carrying
        // only its message, so the client gets a fault with that text.
        if (ex is CooperationException)
          throw;
        throw new CooperationException(ex.Message);
      }
    }

    public void Terminate(bool appTerminate, bool force)
    {
      try
      {
        if (OnTerminateRequest != null)
        {
          OnTerminateRequest(appTerminate, force);
        }
        else
          throw new CooperationException("operation not handled");
      }
      catch (Exception ex)
      {
        if (ex is CooperationException)
          throw;
        throw new CooperationException(ex.Message);
      }
    }

    public EventData[] QueryLiveEvents()
    {
      try
      {
        // The handler's array is returned as is. A null handler gives a fault, not an empty array.
        if (OnQueryLiveEvents != null)
        {
          return OnQueryLiveEvents();
        }
        else
          throw new CooperationException("operation not handled");
      }
      catch (Exception ex)
      {
        if (ex is CooperationException)
          throw;
        throw new CooperationException(ex.Message);
      }
    }
  }

  /// <summary>
  /// Deriving from FaultException lets WCF send the message text to the client as a fault.
  /// </summary>
  public class CooperationException : FaultException
  {
    public CooperationException(string msg)
      : base(msg)
    {
    }
  }

  /// <summary>
  /// EventData and StartupOption are marked Serializable so their field values can travel between
  /// service and client in operation calls.
  /// </summary>
  [Serializable]
  public struct EventData
  {
    public ushort ThreeDigitNumber;
    public ushort BranchNumber;
    public ushort ServiceID;
    public string ServiceName;
    public DateTime StartTime;
    public DateTime EndTime;
    public string EventName;
    public string Description;
  }

  public enum ViewType
  {
    Active   = 0,
    SubTop   = 1,
    TvLive   = 2,
    Epg      = 3,
    Record   = 4,
    Reserve  = 5,
  }

  public enum ServiceSpecType
  {
    None      = 0,
    Service   = 1,
    Tdn       = 2,
    RcNumber  = 3,
  }

  [Serializable]
  public struct StartupOption
  {
    public daldenia.PureSpace.Cooperator.WindowBoundsData BoundsData;
    public ServiceSpecType             ServiceSpecType;
    public ushort                      NetworkID;
    public ushort                      ServiceID;
    public ushort                      ThreeDigitNumber;
    public ushort                      BranchNumber;
    public ushort                      RemoteControlNumber;
  }

  /// <summary>
  /// These three operations are the only ones exposed at the named pipe address.
  /// </summary>
  [ServiceContract()]
  public interface ICooperationService
  {
    [OperationContract]
    void StartupRequest(ViewType viewType, StartupOption wbd);

    [OperationContract]
    void Terminate(bool appTerminate, bool force);

    [OperationContract]
    EventData[] QueryLiveEvents();
  }

}
