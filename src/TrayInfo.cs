/*
 * Tracks the state of one input tray as published to clients: media assignment, feed direction,
 * slider limits, lift and drawer states, fill amount and three engine LEDs. The constructor
 * registers the tray in State and reports it. The Update methods apply new readings, report only
 * when a value changed, and recompute the assign state and LEDs. AssignMedia and UnassignMedia
 * also persist the assignment through the matching PersistTray.
 */
namespace Ixvera.Dvcprx.Dmms.Tray
{
    using Ixvera.IFace.Dmmi;
    using Ixvera.Proglibs.Dus;

    public class TrayInfo
    {
        public TrayInfo(int id, bool sheetDefined, Ixvera.IFace.Dmmi.MediaInfo media, Ixvera.IFace.Dmmi.FeedDirection direction, int capacity, int minx, int maxx, int minz, int maxz)
        {
            Id = id;
            SheetDefined = sheetDefined;

            Tray.Media = media;
            Tray.Direction = direction;

            Tray.SliderMinX = minx;
            Tray.SliderMaxX = maxx;
            Tray.SliderMinZ = minz;
            Tray.SliderMaxZ = maxz;

            Tray.InUse = false;

            Tray.IsPresent = true;
            Tray.MediaId = null;
            Tray.MediaPrintModes = null;

            Amount.FillPercentage = 0;
            Amount.NumberOfSheets = 0;
            Amount.PaperThickness = PaperThicknessCalculator.DefaultThickness;
            

            MaxCapacity = capacity;

            // Runs before this tray is added to trayInfoData, yet it may call McatClient,
            // SystemConfigClient and EiiClient through State.get, so those must already be set.
            UpdateAssignedState();
            // Dictionary.Add throws if a second TrayInfo has the same id.
            State.InnerData.trayInfoData.Add(Id, this);
            PaperThicknessCalculator = new PaperThicknessCalculator(this);
            State.get.Report_TrayInfoChanged(Id);
            State.get.Report_PaperAmountChanged(Id);
        }

        public Ixvera.IFace.Dmmi.TrayInfo Tray = new Ixvera.IFace.Dmmi.TrayInfo();
        public Ixvera.IFace.Dmmi.PaperAmount Amount = new Ixvera.IFace.Dmmi.PaperAmount();

        /// <summary>
        /// True when media is assigned. Only AssignMedia or the constructor can set it;
        /// UnassignMedia or a sheet-undefined reading clears it.
        /// </summary>
        internal bool SheetDefined;

        /// <summary>
        /// Last values sent to EiiClient, so UpdateEngineLeds can skip LEDs that have not changed.
        /// </summary>
        internal bool InUseLed;
        internal bool ErrorLed;
        internal bool UndefinedLed;
        public int Id;
        internal int MaxCapacity;
        internal PaperThicknessCalculator PaperThicknessCalculator;

        internal void AssignMedia(Ixvera.IFace.Dmmi.MediaInfo media, Ixvera.IFace.Dmmi.FeedDirection direction)
        {
            SheetDefined = true;
            this.Tray.Media = media;
            this.Tray.Direction = direction;
            UpdateAssignedState();
            this.PaperThicknessCalculator.AssignedMediaChanged();
            // Needs a PersistTray with this Id in PersistClient.Trays; PersistTray's constructor
            // adds it before creating this object.
            State.get.PersistClient.Trays[this.Id].PersistAssignedState();


            Dus.Trace2(this.ToString());
        }

        internal void UnassignMedia()
        {
            // Tray.Media and Direction are left unchanged and are still persisted, alongside
            // ATTR_SHEET_DEFINED "0".
            SheetDefined = false;
            UpdateAssignedState();
            this.PaperThicknessCalculator.AssignedMediaChanged();
            State.get.PersistClient.Trays[this.Id].PersistAssignedState();
            Dus.Trace2(this.ToString());
        }

        internal void UpdateDrawer(TrayDrawerState drawer)
        {
            if (drawer == Tray.DrawerState)
                return;
            Tray.DrawerState = drawer;
            State.get.Report_TrayInfoChanged(Id);
        }

        internal void UpdateLift(TrayLiftState lift)
        {
            if (lift == Tray.LiftState)
                return;
            Tray.LiftState = lift;
            UpdateEngineLeds();
            State.get.Report_TrayInfoChanged(Id);
        }

        internal void UpdateInformation(int minx, int minz, int maxx, int maxz, bool separationEnabled, bool sheetUndefined)
        {
            // Returns early only when every reading matches and the sheet is not reported
            // undefined. A sheetUndefined reading always goes on to recompute and report.
            if (minx == Tray.SliderMinX
                && minz == Tray.SliderMinZ
                && maxx == Tray.SliderMaxX
                && maxz == Tray.SliderMaxZ
                && separationEnabled == Tray.SeparationEnabled
                && !sheetUndefined)
                return;
            Tray.SliderMinX = minx;
            Tray.SliderMaxX = maxx;
            Tray.SliderMinZ = minz;
            Tray.SliderMaxZ = maxz;
            Tray.SeparationEnabled = separationEnabled;
            // A reading can clear SheetDefined but never set it. For example, a defined tray with
            // sheetUndefined true becomes undefined; with sheetUndefined false it stays defined.
            SheetDefined = !sheetUndefined && SheetDefined;
            UpdateAssignedState();
            State.get.Report_TrayInfoChanged(Id);
        }

        

        internal void UpdateAmount(int percentage, int separations, int stackheight)
        {
            Dus.Assert(Amount.HasNumberOfSheets, "");
            Dus.Assert(Amount.HasPaperThickness, "");

            // The old values are captured because HandleNewStackHeight may change thickness and
            // sheet count. A report goes out only if fill, thickness or sheet count differs
            // afterwards.
            int oldAmount = Amount.FillPercentage;
            int oldThickness = Amount.PaperThickness.Value;
            int oldSheet = Amount.NumberOfSheets.Value;

            Amount.FillPercentage = percentage;
            PaperThicknessCalculator.HandleNewStackHeight(percentage, separations, stackheight);
            
            if (oldAmount != Amount.FillPercentage || oldThickness != Amount.PaperThickness.Value || oldSheet != Amount.NumberOfSheets.Value)
            {
                State.get.Report_PaperAmountChanged(Id);
            }
        }
        
        internal void UpdateThickness(int thickness)
        {
            Dus.Assert(Amount.HasNumberOfSheets, "");
            Dus.Assert(Amount.HasPaperThickness, "");

            if (thickness != Amount.PaperThickness.Value)
            {
                PaperThicknessCalculator.UpdateThickness(thickness);
                State.get.Report_PaperAmountChanged(Id);
            }
        }


        /// <summary>
        /// Reports only on an actual change and only when notify is set, but always refreshes the
        /// LEDs.
        /// </summary>
        internal void UpdateInUse(bool inUse, bool notify)
        {
            if (Tray.InUse != inUse)
            {
                Tray.InUse = inUse;
                if (notify)
                    State.get.Report_TrayInfoChanged(Id);
            }
            UpdateEngineLeds();
        }

        internal void UpdateAssignedState()
        {
            Tray.MediaId = null;
            if (!SheetDefined)
            {
                Tray.AssignState = AssignState.SheetUndefined;
                Amount.PaperThickness = PaperThicknessCalculator.DefaultThickness;
            }
            else
            {
                Tray.MediaId = null;
                Tray.MediaPrintModes = State.get.McatClient.GetDefaultMediaPrintModesFromCatalog();
                // Maps the media onto the tray axes: with ShortEdgeFirst, x is the width;
                // otherwise x is the length. For example, width 210 and length 297 fed short edge
                // first give x 210 and z 297. Sliders of 200..220 on x and 290..300 on z contain
                // that size, so the result is MediaDetectable.
                int xsize = (Tray.Direction == FeedDirection.ShortEdgeFirst ? Tray.Media.Width : Tray.Media.Length);
                int zsize = (Tray.Direction == FeedDirection.ShortEdgeFirst ? Tray.Media.Length : Tray.Media.Width);

                bool detected = !(xsize < Tray.SliderMinX || Tray.SliderMaxX < xsize || zsize < Tray.SliderMinZ || Tray.SliderMaxZ < zsize);

                if (!detected)
                {
                    // Out-of-range media larger than the maximum detectable size on either axis
                    // still counts as detectable. Only smaller out-of-range media becomes
                    // MediaNotDetectable.
                    detected = xsize > State.get.SystemConfigClient.MaxDetectableXSize || zsize > State.get.SystemConfigClient.MaxDetectableZSize;
                }
                if (detected)
                    Tray.AssignState = AssignState.MediaDetectable;
                else
                    Tray.AssignState = AssignState.MediaNotDetectable;
            }
            UpdateEngineLeds();
        }


        internal void UpdateEngineLeds(bool initial = false)
        {
            // initial forces all three LEDs to be sent, even when the cached value already
            // matches.
            if (Tray.InUse != InUseLed || initial)
            {
                InUseLed = Tray.InUse;
                State.get.EiiClient.SetInUseLed(Id, Tray.InUse);
            }


            // The error LED is on when the assigned media is not detectable or the lift state is
            // Lost.
            bool newErrorLed = Tray.AssignState == AssignState.MediaNotDetectable || Tray.LiftState == TrayLiftState.Lost;

            if (newErrorLed != ErrorLed || initial)
            {

                ErrorLed = newErrorLed;
                State.get.EiiClient.SetErrorLed(Id, newErrorLed);
            }


            bool newUndefinedLed = (Tray.AssignState == AssignState.SheetUndefined);

            if (newUndefinedLed != UndefinedLed || initial)
            {
                UndefinedLed = newUndefinedLed;
                State.get.EiiClient.SetUndefinedLed(Id, UndefinedLed);
            }
        }

        public override string ToString()
        {
            return "[trayId=" + Id + "][Defined=" + SheetDefined + "][InUseLed=" + InUseLed + "][ErrorLed=" + ErrorLed + "][UndefinedLed=" + UndefinedLed + "][TrayInfo=" + Tray + "][Amount=" + Amount + "]";
        }
    }
}
