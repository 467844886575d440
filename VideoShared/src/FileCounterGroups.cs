/*
 * Defines the result codes for optimising a file and turns them into counter groups, display names
 * and expected-or-unexpected verdicts. Values 101 to 129 each name one reason, while 256 to 32768
 * are bit flags that one state can combine, so a state above 255 is read as a set of reasons. A
 * static list, built on first use, pairs each reason with a resource display name and a
 * FailureType, and every lookup that checks for null builds it first. Optimiser exit codes are
 * mapped onto these values before naming, and LogCounters sorts a counter dictionary into three
 * sections and logs them in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedCS;
using SharedCS.BaseCounters;
using SharedCS.Scanner;
using VideoShared.Properties;

namespace VideoShared
{
	/// <summary>
	/// Instance members serve the ICustomCounters interface, while the static members build and
	/// query the shared group list; both kinds read the same static state.
	/// </summary>
	public class FileCounterGroups : ICustomCounters
	{
		/// <summary>
		/// Values up to 255 are single reasons; from 256 each value is one bit, so a combined state
		/// is the OR of several flags, e.g. 256 | 8192 = 8448 for a video stream count plus
		/// interlaced result.
		/// </summary>
		public enum Groups : long
		{
			StartVal = 101,
			AlreadyOptimal = 101,				// Not sure why both succeeded and already optimised have the same value
			OutputFileAlreadyExists = 103,
			InvalidArguments = 104,
			CannotReduce = 106,
			UserCancelled = 107,
			Expired = 108,
			AccessDenied = 110,			// Generally not enough rights.
			GeneralFailure = 111,
            FileNotFound = 112,
			StreamingFile = 113,
			BadFtypBrand = 114,
			AlreadyOptimised = 115,
            SuppressReadOnlyPropertyFailed = 116,
            RestoreReadOnlyPropertyFailed = 117,
			FileIsReadOnly = 118,
			FailedToReadFileAttributes = 119,
			FailedToLaunchOptimiserProcess = 120,
            BadAudioCodec = 121,
            BadMetadata = 122,
            FailedToCompareInputOutputFileSizes = 123,
            FailedToCreateTemporaryFile = 124,
            FailedToCopyInputFile = 125,
            TranscodingError = 126,
            FailedToCopyMetadataToOutputFile = 127,
			OutputFolderNotFound = 128,
            Other = 129,
			LastSingleGroup = 130,
			/// <summary>
			/// States at or below this value are named as one reason by GetTypeName; anything
			/// larger is split into its flag bits.
			/// </summary>
			MaxSingleGroup = 255,
			UnsupportedVideoStreamCount = 256,
			UnsupportedAudioStreamCount = 512,
			BadStreamCount = 1024,
			UnsupportedSubPicStreamCount = 2048,
			UnsupportedVideoCodec = 4096,
			InterlacedVideo = 8192,
			FailedParsingContainer = 16384,
			UnsupportedProfileOrLevel = 32768,
			/// <summary>
			/// The flag loops start at 256 and double while below this bound, so they visit 256,
			/// 512, ..., 32768, eight flags in all.
			/// </summary>
			LastMultipleGroup = 32769,  // add one to the numerical value for this as the states go up to this position
			MaxMultipleGroups = 0x4000000000000000
        }

        /// <summary>
        /// ErrorGettingType is not stored in the list; GetFailureTypeForGroup returns it when a
        /// value has no entry.
        /// </summary>
        public enum FailureType
        {
            Expected = 1,
            Unexpected = 2,
            ErrorGettingType = 3
        }

        /// <summary>
        /// Holds one entry per named single reason and per flag, but none for 0, 1 or values below
        /// 101.
        /// </summary>
        private static List<CounterGroup> _counterGroups;

        private static void SetUpCounterGroups()
        {
            // StartVal has the value 101, the same as AlreadyOptimal, so exit code 203 finds this
            // entry and its Expected type.
            _counterGroups = new List<CounterGroup> {
                new CounterGroup(Groups.StartVal, Resources.CounterGroupAlreadyOptimal, FailureType.Expected),
                new CounterGroup(Groups.OutputFileAlreadyExists, Resources.OutputFileAlreadyExists, FailureType.Expected),
                new CounterGroup(Groups.InvalidArguments, Resources.InvalidArguments, FailureType.Unexpected),
                new CounterGroup(Groups.CannotReduce, Resources.CannotReduce, FailureType.Expected),
                new CounterGroup(Groups.UserCancelled, Resources.UserCancelled, FailureType.Expected),
                new CounterGroup(Groups.Expired, Resources.CounterGroupExpired, FailureType.Expected),
                new CounterGroup(Groups.AccessDenied, Resources.AccessDenied, FailureType.Unexpected),
                new CounterGroup(Groups.GeneralFailure, Resources.GeneralFailure, FailureType.Unexpected),
                new CounterGroup(Groups.FileNotFound, Resources.FileNotFound, FailureType.Unexpected),
                new CounterGroup(Groups.StreamingFile, Resources.StreamingFile, FailureType.Expected),
                new CounterGroup(Groups.BadFtypBrand, Resources.BadFtypBrand, FailureType.Expected),
                new CounterGroup(Groups.AlreadyOptimised, Resources.AlreadyOptimised, FailureType.Expected),
				new CounterGroup(Groups.SuppressReadOnlyPropertyFailed, Resources.SuppressReadOnlyPropertyFailed, FailureType.Unexpected),
				new CounterGroup(Groups.RestoreReadOnlyPropertyFailed, Resources.RestoreReadOnlyPropertyFailed, FailureType.Unexpected),
				new CounterGroup(Groups.FileIsReadOnly, Resources.FileIsReadOnly, FailureType.Expected),
				new CounterGroup(Groups.FailedToReadFileAttributes, Resources.FailedToReadFileAttributes, FailureType.Unexpected),
				new CounterGroup(Groups.FailedToLaunchOptimiserProcess, Resources.FailedToLaunchOptimiserProcess, FailureType.Unexpected),
                new CounterGroup(Groups.BadAudioCodec, Resources.BadAudioCodec, FailureType.Expected),
                new CounterGroup(Groups.BadMetadata, Resources.BadMetadata, FailureType.Expected),
                new CounterGroup(Groups.FailedToCompareInputOutputFileSizes, Resources.FailedToCompareInputOutputFileSizes, FailureType.Unexpected),
                new CounterGroup(Groups.FailedToCreateTemporaryFile, Resources.FailedToCreateTemporaryFile, FailureType.Unexpected),
                new CounterGroup(Groups.FailedToCopyInputFile, Resources.FailedToCopyInputFile, FailureType.Unexpected),
                new CounterGroup(Groups.TranscodingError, Resources.TranscodingError, FailureType.Unexpected),
                new CounterGroup(Groups.FailedToCopyMetadataToOutputFile, Resources.FailedToCopyMetadataToOutputFile, FailureType.Unexpected),
				new CounterGroup(Groups.OutputFolderNotFound, Resources.OutputFolderNotFound, FailureType.Unexpected),
				new CounterGroup(Groups.Other, Resources.Other, FailureType.Unexpected),
                new CounterGroup(Groups.UnsupportedVideoStreamCount, Resources.UnsupportedVideoStreamCount, FailureType.Expected),
				new CounterGroup(Groups.UnsupportedAudioStreamCount, Resources.UnsupportedAudioStreamCount, FailureType.Expected),
				new CounterGroup(Groups.BadStreamCount, Resources.BadStreamCount, FailureType.Expected),
				new CounterGroup(Groups.UnsupportedSubPicStreamCount, Resources.UnsupportedSubPicStreamCount, FailureType.Expected),
				new CounterGroup(Groups.UnsupportedVideoCodec, Resources.UnsupportedVideoCodec, FailureType.Expected),
				new CounterGroup(Groups.InterlacedVideo, Resources.InterlacedVideo, FailureType.Expected),
				new CounterGroup(Groups.FailedParsingContainer, Resources.FailedParsingContainer, FailureType.Expected),
				new CounterGroup(Groups.UnsupportedProfileOrLevel, Resources.UnsupportedProfileOrLevel, FailureType.Expected)
            };
        }
        
        /// <summary>
        /// Pairs a group value with its user-facing name and its failure type; ToString returns the
        /// display name, which GetDisplayNameForGroup uses.
        /// </summary>
        public class CounterGroup
        {
            private Groups   _enumGroup;
            private string   _displayName;
            private FailureType _type;

            public CounterGroup( Groups grp, string displayName, FailureType type )
            {
                _enumGroup = grp;
                _displayName = displayName;
                _type = type;
            }

            public Groups Group
            {
                get { return _enumGroup; }
            }

            public FailureType Type
            {
                get { return _type; }
            }

            public override string ToString()
            {
                return _displayName;
            }
        }

        /// <summary>
        /// True when the list has an entry with this value; 0, 1 and the base-library values below
        /// 101 give false.
        /// </summary>
        public static bool CounterGroupExistsForType(Groups type)
        {
            if (_counterGroups == null)
            {
                SetUpCounterGroups();
            }

            return (null != _counterGroups.Find(grp => grp.Group == type));
        }

        /// <summary>
        /// Reads the list without building it, so a lazy lookup such as CounterGroupExistsForType
        /// or IsGroupExpectedError must have run first or _counterGroups is still null.
        /// </summary>
        public static int CounterGroupListLength()
        {
            return _counterGroups.Count;
        }

        /// <summary>
        /// Exit code 0 returns 1, which the naming methods show as success; codes not listed, such
        /// as 201 or 209, fall to Other (129).
        /// </summary>
        public static long MapExitCodesToFileCounterGroups(int optProcessExitCode)
        {

			if (0 == optProcessExitCode)
			{
				return 1;
			}

			switch (optProcessExitCode)
			{
				// map exit codes for process to types relevant for optimiser
				case 200:
					return (long)Groups.InvalidArguments;
				case 203:
					return (long)Groups.AlreadyOptimal;
				case 204:
					return (long)Groups.OutputFileAlreadyExists;
				case 205:
					return (long)Groups.CannotReduce;
				case 206:
					return (long)Groups.GeneralFailure;
				case 207:
					return (long)Groups.UserCancelled;
				case 208:
					return (long)Groups.Expired;
				case 210:
					return (long)Groups.UnsupportedVideoStreamCount;
				case 211:
					return (long)Groups.UnsupportedAudioStreamCount;
				case 212:
					return (long)Groups.BadStreamCount;
				case 213:
					return (long)Groups.UnsupportedSubPicStreamCount;
				case 214:
					return (long)Groups.UnsupportedVideoCodec;
				case 216:
					return (long)Groups.InterlacedVideo;
				case 219:
					return (long)Groups.FailedParsingContainer;
                case 220:
                    return (long)Groups.UnsupportedProfileOrLevel;
                case 221:
                    return (long)Groups.FileNotFound;
                case 222:
                    return (long)Groups.StreamingFile;
                case 223:
                    return (long)Groups.BadFtypBrand;
                case 224:
                    return (long)Groups.AlreadyOptimised;
                case 225:
                    return (long)Groups.FileIsReadOnly;
                case 226:
                    return (long)Groups.SuppressReadOnlyPropertyFailed;
                case 227:
                    return (long)Groups.RestoreReadOnlyPropertyFailed;
                case 228:
                    return (long)Groups.FailedToReadFileAttributes;
                case 229:
                    return (long)Groups.BadAudioCodec;
                case 230:
                    return (long)Groups.BadMetadata;
                case 231:
                    return (long)Groups.FailedToCompareInputOutputFileSizes;
                case 232:
                    return (long)Groups.FailedToCreateTemporaryFile;
                case 233:
                    return (long)Groups.FailedToCopyInputFile;
                case 234:
                    return (long)Groups.TranscodingError;
                case 235:
                    return (long)Groups.FailedToCopyMetadataToOutputFile;
                case 300:
					return (long)Groups.AccessDenied;
                case 301:
                    return (long)Groups.OutputFolderNotFound;
				default:
					return (long)Groups.Other;
			}
        }

        private static FailureType GetFailureTypeForGroup(Groups group)
        {
            if (_counterGroups == null)
            {
                SetUpCounterGroups();
            }

            var cntGrp = _counterGroups.Find(grp => grp.Group == group);
            // A value with no entry, including 0, 1 and any combined flag state, yields
            // ErrorGettingType, so IsGroupExpectedError treats it as not expected.
            return (cntGrp != null) ? cntGrp.Type : FailureType.ErrorGettingType;
        }

        /// <summary>
        /// Tests one value only; a combined state such as 8448 has no entry and so returns false,
        /// which is why IsExpectedFailure tests each flag separately.
        /// </summary>
        public static bool IsGroupExpectedError(long group)
        {
            return (FailureType.Expected == GetFailureTypeForGroup((Groups) group ));
        }

        /// <summary>
        /// With getInternalName the enum identifier is returned before any lookup, so 0 or an
        /// unnamed value comes back as its number, e.g. "0", not the success text.
        /// </summary>
        private static string GetDisplayNameForGroup(Groups singleState, bool getInternalName)
		{
            if (getInternalName)
            {
                return singleState.ToString();
            }

            if (_counterGroups == null)
            {
                SetUpCounterGroups();
            }

			// these states don't have counters
			if ((Groups)0 == singleState || (Groups)1 == singleState)
			{
				return Resources.Success;
			}

            var cnt = _counterGroups.Find(grp => grp.Group == singleState);
			if (cnt != null)
			{
				return cnt.ToString();
            }

            return "<NAME NOT FOUND>";
        }

		/// <summary>
		/// Walks the flag bits from 256 to 32768 and joins the name of each set bit with commas,
		/// lowest bit first; e.g. 8448 (256 | 8192) gives
		/// "UnsupportedVideoStreamCount,InterlacedVideo" with internal names. Bits above 32768 are
		/// ignored.
		/// </summary>
		private static string ConstructNameForMultipleReasons(long state, bool getInternalName)
		{
			var retVal = "";

			for (var currVal = (long) Groups.MaxSingleGroup + 1; currVal < (long)Groups.LastMultipleGroup; currVal *= 2)
			{
				var currGroup = (Groups) currVal;
				if (0 != (state & currVal))
				{
					retVal += GetDisplayNameForGroup(currGroup, getInternalName) + ",";
				}
			}

			// If no flag from 256 to 32768 is set, retVal is empty and Substring(0, -1) throws
			// ArgumentOutOfRangeException.
			retVal = retVal.Substring(0, retVal.Length - 1); // trim off last comma
			return retVal;
		}

		/// <summary>
		/// Values 2 to 100 are named by the shared base counter groups; 0, 1 and 101 to 254 use the
		/// local list; 255 fails both tests and yields an empty string.
		/// </summary>
		private static string GetNameForSingleReason(long singleState, bool getInternalName)
		{
			if( singleState < (long)Groups.StartVal && singleState > 1)
				return SharedCS.BaseCounters.FileCounterGroups.GetDisplayName( singleState );
			else if (singleState < (long)Groups.MaxSingleGroup)
				return GetDisplayNameForGroup((Groups)singleState, getInternalName);

			return "";
		}

		/// <summary>
		/// For example 107 is named as one reason, while 8448 is split into its flag names.
		/// </summary>
		public static string GetTypeName(long state, bool getInternalName)
		{
			if (state <= (long) Groups.MaxSingleGroup)
			{
				return GetNameForSingleReason(state, getInternalName);
			}

			return ConstructNameForMultipleReasons(state, getInternalName);
		}

		/// <summary>
		/// With mapValue the state is first treated as a process exit code, so GetName(207, true,
		/// true) maps it to 107 and returns "UserCancelled".
		/// </summary>
		public string GetName(long state, bool mapValue, bool getInternalName)
		{
			if (mapValue)
			{
				state = MapExitCodesToFileCounterGroups((int)state);
			}

			return GetTypeName(state, getInternalName);
        }

        /// <summary>
        /// The numeric values double as indexes into the section array in LogCounters.
        /// </summary>
        enum CounterCategories { Initial = 0, AfterFiltering = 1, AfterOptimisation = 2 };

        /// <summary>
        /// A state of several flag reasons is expected when each of its reasons is.
        /// </summary>
        public bool IsExpectedFailure(long state)
        {
            // Every set flag must be Expected; one Unexpected or unlisted flag makes the whole
            // state unexpected. A state above 255 with no flag from 256 to 32768 set passes the
            // loop and returns true.
            if (state > (long)Groups.MaxSingleGroup)
            {
                for (var currVal = (long)Groups.MaxSingleGroup + 1; currVal < (long)Groups.LastMultipleGroup; currVal *= 2)
                {
                    if (0 != (state & currVal) && !IsGroupExpectedError(currVal))
                        return false;
                }
                return true;
            }
            // Single values go through the list, so 0 and 1 (success) are not counted as expected
            // failures.
            return (FailureType.Expected == GetFailureTypeForGroup((Groups)state));
        }

        /// <summary>
        /// Keys are compared with enum identifiers, so they must be internal names: the base
        /// library's Candidate and NonCandidate go first, CannotReduce, OutputFileAlreadyExists and
        /// the literal "OptimizedAfterCounts" go last, and every other key falls in the middle
        /// section.
        /// </summary>
        CounterCategories GetCounterCategory( string state )
        {
            if( SharedCS.BaseCounters.FileCounterGroups.Groups.Candidate.ToString() == state || SharedCS.BaseCounters.FileCounterGroups.Groups.NonCandidate.ToString() == state )
            {
                return CounterCategories.Initial;
            }
            else if( Groups.CannotReduce.ToString() == state ||
                     Groups.OutputFileAlreadyExists.ToString() == state ||
                     "OptimizedAfterCounts" == state )
            {
                return CounterCategories.AfterOptimisation;
            }

            return CounterCategories.AfterFiltering;
        }

        /// <summary>
        /// Writes the same dashed line at debug or info level, so it matches the level of the
        /// counter lines around it.
        /// </summary>
        void DrawSeparator( bool useLogDebug )
        {
            if (useLogDebug)
            {
                NXLogger.LogDebug("-----------------------------------");
            }
            else
            {
                NXLogger.LogInfo("-----------------------------------");
            }

        }
        /// <summary>
        /// Logs one counter as "key: count (size)", with the total byte size formatted by NumUtils;
        /// the key must be present or the indexer throws KeyNotFoundException.
        /// </summary>
        void LogCounterDetails(bool useLogDebug, string key, Dictionary<string, IFileCounters> counters )
        {
            if (useLogDebug)
            {
                var size = counters[key].TotalFileSize;
                var fileSize = SharedCS.NumUtils.FormatByteSize(size.ToString());
                NXLogger.LogDebug(String.Format("{0}: {1} ({2})", key, counters[key].TotalFileCount.ToString(), fileSize));
            }
            else
            {
                var size = counters[key].TotalFileSize;
                var fileSize = NumUtils.FormatByteSize(size.ToString());
                NXLogger.LogInfo(String.Format("{0}: {1} ({2})", key, counters[key].TotalFileCount.ToString(), fileSize));
            }
        }

        /// <summary>
        /// A null dictionary logs nothing. Keys are bucketed with GetCounterCategory and logged
        /// section by section, with the scan total after the first section and optional separators
        /// between sections; within a section keys keep the dictionary's enumeration order.
        /// </summary>
        public void LogCounters(Dictionary<string, IFileCounters> counters, bool useLogDebug, bool useSeparators)
        {
            if (counters == null)
            {
                return;
            }

            // The indexes follow the CounterCategories values, and the sections are logged in
            // that order.
            List<string>[] countersByCategory = { 
                new List<string> { }, // InitialCounter
                new List<string> { }, // IntermediateCounter
                new List<string> { }  // OutputCounter
            };

            foreach (var key in counters.Keys)
            {
                switch (GetCounterCategory(key))
                {
                    case CounterCategories.Initial:
                        countersByCategory[(int)CounterCategories.Initial].Add(key); break;
                    case CounterCategories.AfterFiltering:
                        countersByCategory[(int)CounterCategories.AfterFiltering].Add(key); break;
                    case CounterCategories.AfterOptimisation:
                        countersByCategory[(int)CounterCategories.AfterOptimisation].Add(key); break;
                }
            }

            foreach (var key in countersByCategory[(int)CounterCategories.Initial]) //initial
            {
                LogCounterDetails( useLogDebug, key, counters );
            }

            // Scan totals
            if (counters.Keys.Contains("Candidate") && counters.Keys.Contains("NonCandidate") )
            {  
                // The total is logged only when both keys are present, e.g. 10 candidate and 5
                // non-candidate files log "Total: 15" with their summed sizes.
                UInt64 fileCount = counters["Candidate"].TotalFileCount + counters["NonCandidate"].TotalFileCount;
                UInt64 fileSize  = counters["Candidate"].TotalFileSize  + counters["NonCandidate"].TotalFileSize;
                var humanReadableFileSize = SharedCS.NumUtils.FormatByteSize(fileSize.ToString());
                if (useLogDebug)
                {
                    NXLogger.LogDebug(String.Format("Total: {0} ({1})", fileCount, humanReadableFileSize));
                }
                else
                {
                    NXLogger.LogInfo(String.Format("Total: {0} ({1})", fileCount, humanReadableFileSize));
                }
            }

            if (useSeparators)
            {
                DrawSeparator( useLogDebug );
            }

            foreach (var key in countersByCategory[(int)CounterCategories.AfterFiltering]) //Intermediate
            {
                LogCounterDetails(useLogDebug, key, counters );
            }
        
            if (useSeparators)
            {
                DrawSeparator(useLogDebug);
            }

            foreach (var key in countersByCategory[(int)CounterCategories.AfterOptimisation]) //Output
            {
                LogCounterDetails(useLogDebug, key, counters );
            }
        }

		/// <summary>
		/// Exposes the cancelled value (107) through the instance, so callers that hold only the
		/// interface can compare results against it.
		/// </summary>
		public long UserCancelledValue()
		{
			return (long)FileCounterGroups.Groups.UserCancelled;
		}

        /// <summary>
        /// Likewise exposes 117, the value for a file that was optimised but whose read-only
        /// attribute could not be restored.
        /// </summary>
        public long ReadOnlyRestoreFailedValue()
        {
            return (long)FileCounterGroups.Groups.RestoreReadOnlyPropertyFailed;
        }
    }

}
