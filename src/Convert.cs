/*
 * Translates between tray identifiers, and between remote tray, drawer, media and feed-edge
 * enumerations and the internal MDL types. All members are static. Two lookup maps pair each tray
 * ID with its media resource ID, and the tray clients consult them. The remaining dictionaries and
 * one method turn remote values into MDL values and back. The ID maps start empty, so each pair
 * must be added in both directions before any TrayIdToMri or MriToTrayId call.
 */
using Ixvera.ctlrsvc.Persist.Types;
using Ixvera.IFace.Dmmi;
using Ixvera.Proglibs.Dus;

using System.Collections.Generic;

namespace Ixvera.Dvcprx.Dmms.Tray
{
    public class Convert
    {
        /*
          Map MRI (media resource ID) to DMMS tray ID.
         */
        public static Dictionary<int, string> MapTrayIdToMri = new Dictionary<int, string>();
        /// <summary>
        /// Reverse of MapTrayIdToMri. Both maps must hold the same pairs, or a tray found by one
        /// lookup fails in the other.
        /// </summary>
        public static Dictionary<string, int> MapMriToTrayId = new Dictionary<string, int>();
        /// <summary>
        /// Asserts that the ID is present, with a message pointing at the capabilities file, then
        /// indexes the map. If the assertion returns, a missing key still makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static string TrayIdToMri(int id) { Dus.Assert(MapTrayIdToMri.ContainsKey(id), "Tray id " + id + " unknown (check system capabilities file).");  return MapTrayIdToMri[id]; }
        public static int MriToTrayId(string trayMri) { Dus.Assert(MapMriToTrayId.ContainsKey(trayMri), "Tray mri " + trayMri + " unknown (check system capabilities file)."); return MapMriToTrayId[trayMri]; }
        /// <summary>
        /// Non-asserting check for callers where an unknown MRI is an expected input rather than a
        /// configuration error.
        /// </summary>
        public static bool IsKnownTray(string trayMri) { return MapMriToTrayId.ContainsKey(trayMri); }

        /*
          Maps remote related tray properties to internal (MDL) data structures and values.
        */
        public static Dictionary<RemTrayPositionEnum, TrayLiftState> remLiftState = new Dictionary<RemTrayPositionEnum, TrayLiftState>
        {
            { RemTrayPositionEnum.kSPTrayOpening, TrayLiftState.TrayLiftSlidingAway }
          , { RemTrayPositionEnum.kSPTrayOpened,  TrayLiftState.TrayLiftSlidAway    }
          , { RemTrayPositionEnum.kSPTrayClosing, TrayLiftState.TrayLiftSlidingIn   }
          , { RemTrayPositionEnum.kSPTrayClosed,  TrayLiftState.TrayLiftSlidIn      }
          , { RemTrayPositionEnum.kSPTrayStopped, TrayLiftState.TrayLiftInMotion    }
          , { RemTrayPositionEnum.kSPTrayLocked,  TrayLiftState.TrayLiftSlidingAway }
          , { RemTrayPositionEnum.kSPTrayIsUnlocked, TrayLiftState.TrayLiftSlidingIn }
        };

        /// <summary>
        /// Two remote statuses, closed and closing, both land on TrayDrawerClosed, so this map
        /// cannot be inverted. A status missing from it makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<RemTrayStatusEnum, TrayDrawerState> remDrawerState = new Dictionary<RemTrayStatusEnum, TrayDrawerState>
        {
            { RemTrayStatusEnum.kSPDrawerOpened, TrayDrawerState.TrayDrawerOpen     }
          , { RemTrayStatusEnum.kSPDrawerClosed, TrayDrawerState.TrayDrawerClosed   }
          , { RemTrayStatusEnum.kSPDrawerUnknown, TrayDrawerState.TrayDrawerClosing }
          , { RemTrayStatusEnum.kSPDrawerClosing, TrayDrawerState.TrayDrawerClosed  }
        };

        /// <summary>
        /// Gives the insert type for each remote media type. Most entries collapse to Normal, so
        /// the remote type cannot be recovered from the insert type alone.
        /// </summary>
        public static Dictionary<RemSheetMediaTypeEnum, InsertType> remMediaTypeToInsertType = new Dictionary<RemSheetMediaTypeEnum, InsertType>
        {
            { RemSheetMediaTypeEnum.kSPMediaUncoatedPlain, InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaUncoated,      InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaPlainColor,    InsertType.Color        }
          , { RemSheetMediaTypeEnum.kSPMediaCardstock,     InsertType.CardStock    }
          , { RemSheetMediaTypeEnum.kSPMediaLabels,        InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaDividers,      InsertType.Color        }
          , { RemSheetMediaTypeEnum.kSPMediaGenericColor,  InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaPlainTabIndex, InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaPlainTab,      InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaCoatedTab,     InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaHeavyStock,    InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaPreprinted,    InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaLetterhead,    InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaPhoto,         InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaGlossy,        InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaGlossyOther,   InsertType.Normal       }
          , { RemSheetMediaTypeEnum.kSPMediaCPC,           InsertType.Normal       }
        };

        /// <summary>
        /// Tab flag for each remote media type. Together with remMediaTypeToInsertType it yields
        /// the Tab and InsertType pair that mediaToRemSheetMediaType reads.
        /// </summary>
        public static Dictionary<RemSheetMediaTypeEnum, bool> remMediaTypeToTab = new Dictionary<RemSheetMediaTypeEnum, bool>
        {
            { RemSheetMediaTypeEnum.kSPMediaUncoatedPlain, false  }
          , { RemSheetMediaTypeEnum.kSPMediaUncoated,      false  }
          , { RemSheetMediaTypeEnum.kSPMediaPlainColor,    false  }
          , { RemSheetMediaTypeEnum.kSPMediaCardstock,     false  }
          , { RemSheetMediaTypeEnum.kSPMediaLabels,        true   }
          , { RemSheetMediaTypeEnum.kSPMediaDividers,      true   }
          , { RemSheetMediaTypeEnum.kSPMediaGenericColor,  true   }
          , { RemSheetMediaTypeEnum.kSPMediaPlainTabIndex, true   }
          , { RemSheetMediaTypeEnum.kSPMediaPlainTab,      true   }
          , { RemSheetMediaTypeEnum.kSPMediaCoatedTab,     true   }
          , { RemSheetMediaTypeEnum.kSPMediaHeavyStock,    false  }
          , { RemSheetMediaTypeEnum.kSPMediaPreprinted,    false  }
          , { RemSheetMediaTypeEnum.kSPMediaLetterhead,    false  }
          , { RemSheetMediaTypeEnum.kSPMediaPhoto,         false  }
          , { RemSheetMediaTypeEnum.kSPMediaGlossy,        false  }
          , { RemSheetMediaTypeEnum.kSPMediaGlossyOther,   false  }
          , { RemSheetMediaTypeEnum.kSPMediaCPC,           false  }
        };

        /// <summary>
        /// Chooses a remote media type from Tab and InsertType only; color, weight, name and the
        /// rest of MediaInfo play no part.
        /// </summary>
        public static RemSheetMediaTypeEnum mediaToRemSheetMediaType(MediaInfo media)
        {
          // The combined tab-and-insert case must be tested first, or the plain Tab test below
          // would catch it. For example, Tab true with InsertType Color gives
          // kSPMediaPlainTabIndex.
          if (media.Tab && media.InsertType != InsertType.Normal) { return RemSheetMediaTypeEnum.kSPMediaPlainTabIndex; }
          // A tab with a Normal insert gives kSPMediaCoatedTab, which the two maps above read back
          // as Normal with tab true.
          if (media.Tab)                                          { return RemSheetMediaTypeEnum.kSPMediaCoatedTab; }
          // Any non-Normal insert type without a tab, CardStock included, becomes
          // kSPMediaPlainColor.
          if (media.InsertType != InsertType.Normal)              { return RemSheetMediaTypeEnum.kSPMediaPlainColor; }
          return RemSheetMediaTypeEnum.kSPMediaUncoated;
        }

        /// <summary>
        /// The undetermined and leading edges both fall back to ShortEdgeFirst, so only kSPEdgeLong
        /// yields LongEdgeFirst.
        /// </summary>
        public static Dictionary<RemSheetFeedEdgeEnum, FeedDirection> remSheetFeedEdgeToFeedDirection = new Dictionary<RemSheetFeedEdgeEnum, FeedDirection>
        {
            { RemSheetFeedEdgeEnum.kSPEdgeUndetermined , FeedDirection.ShortEdgeFirst }
          , { RemSheetFeedEdgeEnum.kSPEdgeLeading      , FeedDirection.ShortEdgeFirst }
          , { RemSheetFeedEdgeEnum.kSPEdgeShort        , FeedDirection.ShortEdgeFirst }
          , { RemSheetFeedEdgeEnum.kSPEdgeLong         , FeedDirection.LongEdgeFirst  }
        };

        /// <summary>
        /// Holds only two directions, so a round trip from kSPEdgeLeading or kSPEdgeUndetermined
        /// comes back as kSPEdgeShort. Any other FeedDirection makes the indexer throw.
        /// </summary>
        public static Dictionary<FeedDirection, RemSheetFeedEdgeEnum> feedDirectionToRemSheetFeedEdge = new Dictionary<FeedDirection, RemSheetFeedEdgeEnum>
        {
            { FeedDirection.ShortEdgeFirst, RemSheetFeedEdgeEnum.kSPEdgeShort  }
          , { FeedDirection.LongEdgeFirst , RemSheetFeedEdgeEnum.kSPEdgeLong   }
        };
    }
}
