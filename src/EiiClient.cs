/*
 * Bridges the engine information service and the tray state. It registers as a client of the
 * DmmsTray server and writes per-tray LED, open and separation requests as items named by the tray
 * MRI plus a suffix. It also turns incoming tray item updates into tasks. Incoming callbacks are
 * rescheduled onto the shared active object before they touch State, so parsing and task queuing
 * run there rather than on the caller's thread.
 */
using Ixvera.IFace.Eii;
using System.Collections.Generic;
using Ixvera.IFace.Dmmi;
using Ixvera.Proglibs.Dus;

namespace Ixvera.Dvcprx.Dmms.Tray
{
  class EiiClient : IEngineInformationClient
  {
    private IEngineInformationInterface mEii;
    private IEngineInformationServer mEiiServer;
    /// <summary>
    /// Item names the update handler acts on; updates for any other suffix are dropped without a
    /// trace.
    /// </summary>
    private HashSet<string> mEiItems = new HashSet<string>
    {
      "trayInformation",
      "paperAmount",
      "liftStatus",
      "drawerStatus",
      "detectedTrayType"
    };

    /// <summary>
    /// Because the constructor connects and registers, updates can arrive as soon as the object
    /// exists.
    /// </summary>
    internal EiiClient()
    {
      mEii = StaticMethodAbstraction.Instance.Connect_Eii();
      mEiiServer = mEii.GetEngineInformationServer("DmmsTray");
      mEiiServer.RegisterClient(this);
    }

    /// <summary>
    /// Only drops the references. The setters below need a live server, so call them only before
    /// this.
    /// </summary>
    internal void Disconnect()
    {
      mEiiServer = null;
      mEii = null;
    }

    internal void SetUndefinedLed(int id, bool value) 
    {
      // Writes the item "<mri>/undefinedSwitchStatus" as a one-element list, 1 for true and 0 for
      // false. The tray ID must already be in Convert's maps.
      mEiiServer.SetInformatonItemValue(Convert.TrayIdToMri(id) + "/undefinedSwitchStatus", new List<int> { value ? 1 : 0 });
    }

    internal void SetInUseLed(int id, bool value) 
    {
      mEiiServer.SetInformatonItemValue(Convert.TrayIdToMri(id) + "/inUseLedStatus", new List<int> { value ? 1 : 0 });
    }

    internal void SetErrorLed(int id, bool value) 
    {
      mEiiServer.SetInformatonItemValue(Convert.TrayIdToMri(id) + "/errorLedStatus", new List<int> { value ? 1 : 0 });
    }

    internal void OpenTray(int id) 
    {
      mEiiServer.SetInformatonItemValue(Convert.TrayIdToMri(id) + "/openInputTray", new List<int> { 0 });
    }

    internal void SetRequestedSeparationEnabled(int id)
    {
      // Always writes 1; nothing in this class writes 0 to this item.
      mEiiServer.SetInformatonItemValue(Convert.TrayIdToMri(id) + "/enabledInputTrayStatus", new List<int> { 1 });
    }

    #region Eii Interface

    public void Connected() { }

    public void Disconnected() { }

    public void EngineInformationUpdate(string item, List<int> values)
    {
      State.get.ActiveObject.Schedule(() =>
        {
          // Splits at the last slash, so an MRI that contains slashes stays whole. For example,
          // "a/b/liftStatus" gives tray "a/b" and item "liftStatus".
          int split = item.LastIndexOf('/');
          string trayMri = item.Substring(0, split);
    			string infoItem = item.Substring(split+1);

          if (!mEiItems.Contains(infoItem))
            return;

          // Unknown trays are traced and skipped here, so they never reach the asserting
          // MriToTrayId.
          if (!Convert.IsKnownTray(trayMri)) {
            Dus.Trace1("Unknown tray mri in " + item); return;
          }
          int id = Convert.MriToTrayId(trayMri);

          if (infoItem == "trayInformation") {
            Dus.Assert(values.Count == 6); int sizeX=values[0], sizeY=values[1], orientation=values[2], state=values[3]; bool trayType = values[4]!=0, isDuoTray = values[5]!=0;
            // The task takes orientation before sizeX, state before sizeY, and isDuoTray before
            // trayType, which differs from the order the values arrive in.
            State.InnerData.Tasks.Add(new UpdateTrayInformationTask(id, orientation, sizeX, state, sizeY, isDuoTray, trayType));
          }
          else if (infoItem == "paperAmount") {
            Dus.Assert(values.Count == 3); int papers=values[0], calculatedStack=values[1], amountState=values[2];
            State.InnerData.Tasks.Add(new UpdateTrayAmountTask(id, papers, calculatedStack, amountState));
          }
          else if (infoItem == "liftStatus") {
            Dus.Assert(values.Count == 1);
            // Raw codes 2 and 6 both mean sliding in. Code 3, or any code above 6, is absent and
            // makes the indexer throw KeyNotFoundException.
            var lstate = new Dictionary<int, TrayLiftState> {
                  { 0, TrayLiftState.TrayLiftSlidAway }
                , { 1, TrayLiftState.TrayLiftInMotion }
                , { 2, TrayLiftState.TrayLiftSlidingIn }
                , { 4, TrayLiftState.TrayLiftSlidIn }
                , { 5, TrayLiftState.TrayLiftSlidingAway }
                , { 6, TrayLiftState.TrayLiftSlidingIn }
              };
            TrayLiftState state = lstate[values[0]];
            State.InnerData.Tasks.Add(new UpdateTrayLiftTask(id, state));
          }
          else if (infoItem == "drawerStatus") {
            Dus.Assert(values.Count == 1);
            TrayDrawerState state = new Dictionary<int, TrayDrawerState>{
              { 0, TrayDrawerState.TrayDrawerClosed }
              , { 1, TrayDrawerState.TrayDrawerClosing }
              , { 2, TrayDrawerState.TrayDrawerOpen }
            }[values[0]];
            State.InnerData.Tasks.Add(new UpdateTrayDrawerTask(id, state));     
          }
          else if (infoItem == "detectedTrayType") {
            Dus.Assert(values.Count == 1);
            // Only the value 1 marks a duo tray. This item goes straight to the system
            // configuration client instead of becoming a task.
            State.get.SystemConfigClient.SetDuoTray(trayMri, values[0] == 1);
          }

          });
    }
    public void EngineStateUpdate(EngineState state)
    {
    }

    public void ExecuteConfigureActions(IClientDoneNotification onDone)
    {
      // The done notification is handed to EngineConfigurationTask instead of being signalled
      // here. ExecuteUnconfigureActions, by contrast, signals at once.
      State.get.ActiveObject.Schedule(() => 
        {
          State.InnerData.Tasks.Add(new EngineConfigurationTask(onDone));
        });
    }

    public void ExecuteUnconfigureActions(IClientDoneNotification onDone)
    {
      onDone.SignalDone();
    }

    #endregion
  }
}
