// Stand-in for the controller's DMMI media management interface (Ixvera.IFace.Dmmi): the data
// types and callbacks that DMMI clients and the tray server exchange. The data types are
// records, so they compare by value and print their fields in ToString.
using System.Collections.Generic;

namespace Ixvera.IFace.Dmmi
{
    public enum FeedDirection { ShortEdgeFirst, LongEdgeFirst }

    public enum InsertType { Normal, Color, CardStock }

    public enum TrayLiftState { TrayLiftSlidAway, TrayLiftInMotion, TrayLiftSlidingIn, TrayLiftSlidIn, TrayLiftSlidingAway, Lost }

    public enum TrayDrawerState { TrayDrawerClosed, TrayDrawerClosing, TrayDrawerOpen }

    public enum AssignState { SheetUndefined, MediaDetectable, MediaNotDetectable }

    public record MediaInfo
    {
        public int CycleCount { get; set; }
        public string Description { get; set; }
        public InsertType InsertType { get; set; }
        public int Length { get; set; }
        public int Width { get; set; }
        public string MediaColor { get; set; }
        public bool Oriented { get; set; }
        public bool Tab { get; set; }
        public int Weight { get; set; }
        public string Name { get; set; }
        public int Punchcount { get; set; }
    }

    public record PrintMode
    {
        public string Name { get; set; }
    }

    public record TrayInfo
    {
        public MediaInfo Media { get; set; }
        public FeedDirection Direction { get; set; }
        public int SliderMinX { get; set; }
        public int SliderMaxX { get; set; }
        public int SliderMinZ { get; set; }
        public int SliderMaxZ { get; set; }
        public bool InUse { get; set; }
        public bool IsPresent { get; set; }
        public bool SeparationEnabled { get; set; }
        public int? MediaId { get; set; }
        public List<PrintMode> MediaPrintModes { get; set; }
        public AssignState AssignState { get; set; }
        public TrayDrawerState DrawerState { get; set; }
        public TrayLiftState LiftState { get; set; }
    }

    public record PaperAmount
    {
        public int FillPercentage { get; set; }
        public int? NumberOfSheets { get; set; }
        public int? PaperThickness { get; set; }
        public bool HasNumberOfSheets { get { return NumberOfSheets.HasValue; } }
        public bool HasPaperThickness { get { return PaperThickness.HasValue; } }
    }

    public interface ITrayClient
    {
        void TrayInfoChanged(int trayId, TrayInfo info);
        void PaperAmountChanged(int trayId, PaperAmount amount);
    }

    public interface IQaMediaInfoClient { }

    public interface IMediaHoldNotification { }

    public interface IMediaLockNotification
    {
        void TraysWithMediaLocked(MediaInfo media, FeedDirection direction);
    }

    /// <summary>The DMMI calls a tray server offers to its clients.</summary>
    public interface ITrayServer
    {
        void Subscribe(string clientName, ITrayClient client);
        void SubscribeQaMediaInfo(string clientName, IQaMediaInfoClient client);
        void AssignMediaToTray(int trayId, MediaInfo media, FeedDirection direction);
        void UnassignMediaToTray(int trayId);
        void LockTraysWithMedia(MediaInfo media, FeedDirection direction, IMediaLockNotification notification);
        void UnlockTraysWithMedia(MediaInfo media, FeedDirection direction);
        void HoldMedia(MediaInfo media, FeedDirection direction, IMediaHoldNotification notification);
        void ReleaseMedia(MediaInfo media, FeedDirection direction);
        void OpenTray(int trayId);
        void EnableSeparation(int trayId);
    }
}
