// Stand-in for the controller's persisted remote tray types (Ixvera.ctlrsvc.Persist.Types).
// The persisted data stores these enums by their numeric values.
namespace Ixvera.ctlrsvc.Persist.Types
{
    public enum RemSheetMediaTypeEnum
    {
        kSPMediaUncoatedPlain, kSPMediaUncoated, kSPMediaPlainColor, kSPMediaCardstock, kSPMediaLabels,
        kSPMediaDividers, kSPMediaGenericColor, kSPMediaPlainTabIndex, kSPMediaPlainTab, kSPMediaCoatedTab,
        kSPMediaHeavyStock, kSPMediaPreprinted, kSPMediaLetterhead, kSPMediaPhoto, kSPMediaGlossy,
        kSPMediaGlossyOther, kSPMediaCPC
    }

    public enum RemSheetFeedEdgeEnum { kSPEdgeUndetermined, kSPEdgeLeading, kSPEdgeShort, kSPEdgeLong }

    public enum RemTrayPositionEnum { kSPTrayOpening, kSPTrayOpened, kSPTrayClosing, kSPTrayClosed, kSPTrayStopped, kSPTrayLocked, kSPTrayIsUnlocked }

    public enum RemTrayStatusEnum { kSPDrawerOpened, kSPDrawerClosed, kSPDrawerUnknown, kSPDrawerClosing }
}
