/*
 * Runs monitor and colour-sensor calibration by packing managed targets into fixed-layout structs
 * and handing them to native entry points in CalibrationMainFlow.dll, with monitor enumeration
 * coming from DisplayControlAPI.dll. A session connects the monitor (ConnectMonitor for hardware
 * flows, SoftwareConnectMonitor for software calibration) and the sensor (ConnectSensor). It then
 * runs one flow: preset or user mode calibration, uniformity measurement, sensor correlation, or
 * software calibration followed by validation. Each flow rebuilds a screen-info struct from the
 * display's current setting and the monitor index found at construction, plus an instrument struct
 * from the caller's calibrator parameter. Every native result lands in LastError, where 0 means
 * success, and calibration results are read back from report files that the native code writes
 * into FileHelper temp folders.
 */
using DotNetMonitorInfoCLR;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ZenviVel.Calibrator;
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using ZenviVel.Models;
using ZenviVel.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace ZenviVel.ZenviVelCore
{
    /// <summary>
    /// Binds to the single display passed to the constructor, and keeps connection flags, the
    /// chosen calibrator parameter and the sensor's profile capabilities as instance state across
    /// calls. Nearly every public method overwrites LastError, so read it straight after the call
    /// it belongs to.
    /// </summary>
    public class HITCalibrationControl : ICalibrationControl
    {
        /// <summary>
        /// Return value given by the dummy callbacks below; 0 is also the value every native call
        /// in this class returns on success.
        /// </summary>
        private enum HITApiResult
        {
            Success = 0,
        }

        /// <summary>
        /// Maximum number of log files kept per name fragment; the constructor applies it to each
        /// of the three native trace log names before any native call runs.
        /// </summary>
        public const int MAX_LOGFILES = 20;

        public ILogger Logger { get; private set; }

        /// <summary>
        /// Source of the resolution and refresh rate for every screen-info struct, and of the model
        /// name and serial number used to find the monitor index and to connect for software
        /// calibration.
        /// </summary>
        public ZenviVel.Models.IDisplayModel CurrentDisplay { get; private set; }

        /// <summary>
        /// Holds the last native return code or a local code: 0 success, -1 for a missing screen
        /// setting or an unknown monitor, -300 when a call gets no user mode target, -1000 when
        /// ConnectMonitor rejects a serial number mismatch.
        /// </summary>
        public int LastError { get; private set; } = 0;

        /// <summary>
        /// Set only after ConnectMonitor accepts the monitor, and cleared only when
        /// DisconnectMonitor's native call succeeds, so a failed disconnect leaves it true.
        /// </summary>
        public bool IsMonitorConnected { get; private set; } = false;

        /// <summary>
        /// Set after ConnectInstrument succeeds; GetSensorProfileInfo and GetCalibratorProfileList
        /// refuse to run while it is false.
        /// </summary>
        public bool IsSensorConnected { get; private set; } = false;

        /// <summary>
        /// Parameter of the connected sensor, stored by ConnectSensor and cleared by
        /// DisconnectSensor; null makes the preset, user mode and validation flows stop early.
        /// </summary>
        private CalibratorConnectParameter _calibratorConfig = null;

        /// <summary>
        /// Position of CurrentDisplay in the DisplayControlAPI enumeration, found once in the
        /// constructor and sent as monitorIndx in every screen-info struct; -1 means the display
        /// was not found.
        /// </summary>
        private int _currentDisplayIndex = -1;

        /// <summary>
        /// Gamut codes for targetGamut, numbered 0 to 7 in declaration order; GenerateUserModeData
        /// maps the managed Gamut values onto them, and GAMUT_CUSTOMIZED (7) is the only one whose
        /// primaries are taken from targetGamutXy.
        /// </summary>
        enum GamutType
        {
            GAMUT_SRGB = 0,
            GAMUT_ADOBE,
            GAMUT_DCI,
            GAMUT_REC2020,
            GAMUT_NATIVE,
            GAMUT_EBU,
            GAMUT_SMPTE_C,
            GAMUT_CUSTOMIZED,
        }

        /// <summary>
        /// EOTF codes numbered 0 (PQ) to 4 (DICOM) in declaration order.
        /// </summary>
        enum EOTFType
        {
            EOTF_PQ = 0,
            EOTF_HLG,
            EOTF_POWER,
            EOTF_SRGB,
            EOTF_DICOM,
        }

        /// <summary>
        /// Mode numbers run from 0 in order up to MODE_DICOM_100 = 15, then jump to 18 and 20, so
        /// 16, 17 and 19 have no name; MODE_USER_1, MODE_USER_2 and MODE_USER_3 (1, 2, 20) are the
        /// targets of _userModeIndexMap.
        /// </summary>
        enum CalibratingModeType
        {
            MODE_MULTI_PRESET = 0,
            MODE_USER_1,
            MODE_USER_2,

            MODE_STANDARD,
            MODE_SRGB,
            MODE_ADOBE,
            MODE_REC2020,
            MODE_DCIP3,
            MODE_DICOM,
            MODE_REC709,

            MODE_HDR_PQ_DCI,
            MODE_HDR_PQ_REC2020,
            MODE_HDR_HLG_REC2020,
            MODE_HDR_HLG_DCI,

            MODE_DICOM_0,
            MODE_DICOM_100,
            MODE_DICOM_50 = 18,

            MODE_USER_3 = 20
        }

        /// <summary>
        /// Brightness target kinds: 0 limited, 1 a nits value, 2 keep current, -1 not used. The
        /// warm-up methods pick 0 or 1 directly, and GenerateIccData uses 2 for fixed brightness.
        /// </summary>
        enum BrightnessType
        {
            BRIGHTNESS_LIMITED = 0,
            BRIGHTNESS_NITS,
            BRIGHTNESS_KEEP,
            BRIGHTNESS_NOT_USE = -1
        }

        /// <summary>
        /// Uniformity correction state sent as ucStatusType and as the sensor correlation status: 0
        /// off, 1 factory data, 2 user-measured data.
        /// </summary>
        enum UnifomityStatus
        {
            UC_OFF = 0,
            UC_ON_FACTORY,
            UC_ON_USER
        }

        /// <summary>
        /// Step the caller reports to UniformityStartCali: INIT (0) starts a run,
        /// INST_POSITION_READY (1) says the sensor is placed at the requested point.
        /// </summary>
        enum UniformityInputStatus
        {
            UC_IN_STATUS_INIT = 0,
            UC_IN_STATUS_INST_POSITION_READY,
            UC_IN_STATUS_STOP
        }

        /// <summary>
        /// Result of a UniformityStartCali step: 0 finished, 1 failed, 2 move the sensor to the
        /// position written into the output array.
        /// </summary>
        enum UniformityOutputStatus
        {
            UC_OUT_STATUS_SUCCESS = 0,
            UC_OUT_STATUS_FAIL,
            UC_OUT_STATUS_SET_INST_POSITION
        }

        /// <summary>
        /// Chooses how targetWhite is read: 0 means the two doubles are an xy chromaticity, 1 means
        /// targetCct holds a colour temperature.
        /// </summary>
        enum WhiteType
        {
            WHITE_TYPE_XY = 0,
            WHITE_TYPE_CCT
        }

        /// <summary>
        /// Preset white indices numbered 0 to 7 in declaration order.
        /// </summary>
        enum PresetWhiteColor
        {
            CCT_5000K = 0,
            CCT_5500K,
            CCT_6500K,
            CCT_9300K,
            CCT_THEATER,
            CCT_7500K,
            CCT_12000K,
            CCT_M_MODEL
        }

        /// <summary>
        /// Values for instProfileSelect. 1 to 4 also serve as ProfileIndexType in profile lists and
        /// as the description type passed to GetProfileDesc, 5 selects a profile file by path, and
        /// 6 is sent only while connecting the sensor.
        /// </summary>
        public enum CalibratorProfileType
        {
            INST_PROFILE_AUTO = 0,
            INST_PROFILE_BY_CHANNEL_INDEX,
            INST_PROFILE_BY_CMF_INDEX,
            INST_PROFILE_BY_MATRIX_INDEX,
            INST_PROFILE_BY_MATCH_INDEX,
            INST_PROFILE_BY_INPUT_PATH,
            INST_PROFILE_INITIAL
        }

        /// <summary>
        /// Capability flags and list lengths filled by GetProfileInfo. The flag fields are compared
        /// with 1 (or 0 for isSupportShowList), and each count bounds the index loop for its list
        /// in GetCalibratorProfileList.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct HITInstProfileInfo
        {     
            public Int32 isSupportZeroK;
            public Int32 isSupportShowList;
            public Int32 isSupportInputFilePath;
            public Int32 isSupportSetChIdx; 
            public Int32 isSupportSetCMFIdx;
            public Int32 isSupportSetMatrixIdx;
            public Int32 isSupportSetMatchIdx;
            public Int32 chListCount;
            public Int32 CMFListCount;
            public Int32 matrixListCount;
            public Int32 matchListCount;
            public Int32 isSupportAutoProfile;
        }

        /// <summary>
        /// Instrument selection passed by reference to connect, profile and calibration calls. The
        /// two paths marshal as ANSI char pointers, so a null string goes to native as a null
        /// pointer and an empty string as an empty one.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct HITProArtInstData
        {
            public Int32 instType;
            public Int32 instProfileSelect;
            public Int32 instProfileIndx;
            [MarshalAs(UnmanagedType.LPStr)]
            public string instProfilePath;
            [MarshalAs(UnmanagedType.LPStr)]
            public string instCustomizedProfilePathName;
        }

        /// <summary>
        /// Screen geometry, refresh rate and monitor index, passed by value. Every flow rebuilds it
        /// from CurrentDisplay.GetCurrentSetting() just before the native call, so it follows the
        /// display's latest mode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct HITProArtScreenInfo
        {
            public Int32 resW;
            public Int32 resH;
            public double scrRefreshRateHz;
            public Int32 monitorIndx;
        }

        /// <summary>
        /// Full user mode target. The two ByValArray fields are laid out inline, so targetGamutXy
        /// must hold 3 entries and targetWhite 2 when marshalled. The string fields take the ANSI
        /// pointer default of the struct's CharSet.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct HITProArtUserModeData
        {
            public Int32 targetGamut;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public GamutXy[] targetGamutXy;
            public Int32 targetEotf;
            public double targetGammaVal;
            public Int32 targetWhiteType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public double[] targetWhite;
            public Int32 targetCct;
            public Int32 targetBrightType;
            public double targetBrightVal;
            public Int32 targetMinBrightType;
            public double targetBrightMinVal;
            public Int32 ucStatusType;
            public string ucDataIniPath;
            public string ucDataIniName;
            public Int32 isGenReport;
            public Int32 isGenIcc;
        }

        /// <summary>
        /// Inputs for PresetSubModeStartCali: a white index, a uniformity state and two 0/1
        /// switches for report and ICC generation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct HITProArtPresetSubModeData
        {
            public int tarCctIndex;
            public int ucstatuc;
            public int isGenReport;
            public int isGenIcc;
        };

        /// <summary>
        /// Settings shared by the calibration entry points: the mode number, the output folder
        /// (ending in a separator where this class builds it) and the file names the native code
        /// writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct HITProArtCommonData
        {
            public Int32 mode;
            public string outputPath;
            public string caliDataName;
            public string reportName;
            public string iccNameNoExt;
        };

        /// <summary>
        /// Target file for CSV output; isEraseExistContent is a 0/1 switch.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct HITProArtCsvData
        {
            public string outputPath;
            public string csvDataName;
            public Int32 isEraseExistContent;
        };

        /// <summary>
        /// Uniformity run settings produced by GenerateUcData; size is the grid edge (3 or 5), so a
        /// run measures size * size points.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct HITProArtUcData
        {
            public Int32 mode;
            public Int32 size;
            public Int32 targetBrightType;
            public double targetBrightVal;
            public Int32 isGenReport;
            public string outputPath;
            public string caliDataName;
            public string reportName;
        };

        /// <summary>
        /// Has no StructLayout attribute and so relies on the default sequential layout and ANSI
        /// strings; SensorIniPath is filled with an absolute folder path ending in a separator.
        /// </summary>
        struct HITProArtSensorCorrData
        {
            public string SensorIniPath;
        };

        /// <summary>
        /// Target for software calibration: where to write the ICC file, plus EOTF, white point and
        /// brightness; targetWhite is inline and needs exactly 2 entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        struct HITProArtIccData
        {
            public string outIccPath;
            public string outIccNameNoExt;
            public Int32 targetEotf;
            public double targetGammaVal;
            public Int32 targetWhiteType;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public double[] targetWhite;
            public Int32 targetCct;
            public Int32 targetBrightType;
            public double targetBrightVal;
        };

        /// <summary>
        /// Turns a zero-based user slot into the native mode number: 0→1, 1→2, 2→20, matching
        /// MODE_USER_1, MODE_USER_2 and MODE_USER_3. Any other key makes the Dictionary indexer
        /// throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, int> _userModeIndexMap = new Dictionary<int, int> { { 0, 1 }, { 1, 2 }, { 2, 20 } };

        /// <summary>
        /// One chromaticity pair; three of these are laid out inline in targetGamutXy in red,
        /// green, blue order.
        /// </summary>
        public struct GamutXy
        {
            public double x;
            public double y;
        };

        /// <summary>
        /// The native calibration entry points all use cdecl and return 0 on success. The
        /// ZenviVelInterface argument is the table of pattern and message callbacks (see
        /// DummyInterface for its members), passed by reference.
        /// </summary>
        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int UserModeStartCali(ref HITProArtUserModeData uDataIn, ref HITProArtInstData iDataIn, ref HITProArtCommonData cDataIn, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo);

        [DllImport("CalibrationMainFlow.dll", EntryPoint = "PresetModeStartCali", CallingConvention = CallingConvention.Cdecl)]
        private static extern int PresetModeStartCali( ref HITProArtInstData iDataIn, ref HITProArtCommonData cDataIn, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo);

        [DllImport("CalibrationMainFlow.dll", EntryPoint = "PresetSubModeStartCali", CallingConvention = CallingConvention.Cdecl)]
        private static extern int PresetSubModeStartCali(ref HITProArtPresetSubModeData pDataIn, ref HITProArtInstData iDataIn, ref HITProArtCommonData cDataIn, ref HITProArtCsvData csvDataIn, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo, int isFactory);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int UniformityStartCali(int inUcFlowStatus, ref HITProArtUcData ucDataIn, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo, ref int outUcFlowStatus, int[] outInstPos);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SaveUserMode(string filePath, string fileName, ref ZenviVelInterface apiDelegate);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SaveSpecifiedUserMode(string filepath, string filename, int isSpecifiedUserMode, int specifiedUserMode, ref ZenviVelInterface ptnFptr);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SavePresetMode(int mode, string filePath, string fileName, int isSaveAllToFlash, ref ZenviVelInterface apiDelegate);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SavePresetSubMode(string filePath, string fileName, int isSaveAllToFlash, ref ZenviVelInterface apiDelegate);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int WarmUpBrightnessAdjust(int mode, int brightType, int targetNits, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo);

        /// <summary>
        /// The native side writes the connected monitor's serial number into the StringBuilder,
        /// whose capacity ConnectMonitor sets to 16.
        /// </summary>
        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ConnectProArt(string modelName, StringBuilder serialNumber);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DisconnectProArt();

        [DllImport("CalibrationMainFlow.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int ConnectInstrument(ref HITProArtInstData instData);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DisconnectInst();

        [DllImport("CalibrationMainFlow.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SetInstProfileData(ref HITProArtInstData instData);

        [DllImport("CalibrationMainFlow.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetProfileInfo(ref HITInstProfileInfo pInstProfileInfo);

        /// <summary>
        /// Writes a profile description into pDesc and its length into pDescLength; instProfileType
        /// is the list code 1 to 4.
        /// </summary>
        [DllImport("CalibrationMainFlow.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetProfileDesc(int instProfileType, int index, StringBuilder pDesc, ref int pDescLength);

        [DllImport("CalibrationMainFlow.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern int SetInstZeroCal();

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ProArtSetLogPath(string logPath);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ResetPresetMode(int mode);

        /// <summary>
        /// Receives a plain int array and its element count; ResetPresetMode passes the list length
        /// as num.
        /// </summary>
        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ResetMultiPresetMode(int[] modeList ,int num);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetUserModeInfor(ref int userModeNum, ref int isSupportRename, ref int maxRenameLength);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int RenameUserMode(int mode, string name, int length);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetCurrentUserModeName(int mode, StringBuilder name, int length);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ResetUserModeName(int mode);

        /// <summary>
        /// errorRgbw is [In, Out], so the native code's writes into the 4-element array are copied
        /// back to the managed array.
        /// </summary>
        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int CheckCustomPrimaryXy(ref HITProArtUserModeData uDataIn, [In, Out] int[] errorRgbw);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetOsdMode(ref int mode);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SwitchOsdMode(int mode);

        /// <summary>
        /// rgb and goldenXyz are rectangular arrays marshalled as flat row-major blocks of prnNum
        /// rows by 3 columns; isUseCustmizedGoldenInst says whether those rows hold caller-supplied
        /// reference data.
        /// </summary>
        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SensorCorrStart( string outPath, string outSensorFileName, string outGoldenFileName, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo, int isUseCustmizedGoldenInst, int[,] rgb, double[,] goldenXyz, int prnNum, int isSave, int sesnorUcStatus);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SaveSensorCorr(string filePath, string fileNameSensor, string fileNameGolden, int sensorUcStatus);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SensorCorrEnvSetting(int sesnorUcStatus, int sensorCorrMode, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetSensorCorrInfor(ref int isSupportSensorCorr, ref int isSupportUc);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetEmbeddedSensorInfor(ref int hasEmbeddedSensor, ref int isSupportSensorCorr, ref int sensorLocation);

        /// <summary>
        /// Correlation path used when the embedded sensor reports correlation method 2.
        /// </summary>
        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SensorCorrStart_Briveria(string modelName, ref HITProArtSensorCorrData pScDataIn, ref HITProArtCommonData cDataIn, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo);

        /// <summary>
        /// Same native name as the four-argument SaveSensorCorr; C# tells the two apart by their
        /// parameter lists.
        /// </summary>
        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SaveSensorCorr(int isSave);


        /// <summary>
        /// Connection for software calibration; modelSeriesType takes the SERIES_PA, SERIES_PAV or
        /// SERIES_3rdParty values chosen in SoftwareConnectMonitor.
        /// </summary>
        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int ConnectProArt_SwCali(string inModelName, string inSN, int modelSeriesType, HITProArtScreenInfo scrInfo);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int DisconnectProArt_SwCali();

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SwCaliStart( ref HITProArtIccData iccDataIn, ref HITProArtInstData iDataIn, ref HITProArtCommonData cDataIn, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int MeasureSwCaliReport(ref ZenviVelInterface apiDelegate, double scrRefreshRateHz);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int SwCaliEnvInitMeasure(ref HITProArtIccData iccDataIn, ref HITProArtInstData iDataIn, ref ZenviVelInterface apiDelegate, HITProArtScreenInfo scrInfo);

        [DllImport("CalibrationMainFlow.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int BrightnessMeasure( ref double outLumi);

        //EnumMonitors
        [DllImport("DisplayControlAPI.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint EnumMonitorsCount();

        /// <summary>
        /// Fills a caller-allocated array; GetMonitorIndex sizes it from EnumMonitorsCount first,
        /// so both calls must see the same monitor list.
        /// </summary>
        [DllImport("DisplayControlAPI.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern uint EnumMonitorsData([Out]CMonitorData[] monitorData);

        /// <summary>
        /// Each string is an inline fixed-size buffer of 256 characters, so the struct has a fixed
        /// size for the array marshaller; the values are compared against CurrentDisplay's serial
        /// and model name.
        /// </summary>
        struct CMonitorData
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Id;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string Name;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string SerialNumber;
        };

        /// <summary>
        /// Same library name as the literal in the other imports, kept as a constant for the import
        /// below.
        /// </summary>
        const string HITMainFlowPath = "CalibrationMainFlow.dll";

        [DllImport(HITMainFlowPath, CallingConvention = CallingConvention.Cdecl)]
        static extern int GenerateSelfKReport(string filepath, string filenameNoExt, ref int totalNum);

        /// <summary>
        /// Last instrument selection accepted by native code, set by ConnectSensor and by
        /// SetCalibraotrProfile on success; its instType decides whether ConnectSensor disconnects
        /// first.
        /// </summary>
        private HITProArtInstData _instData;

        /// <summary>
        /// Series codes for ConnectProArt_SwCali, chosen in SoftwareConnectMonitor from the
        /// display's calibration support type.
        /// </summary>
        private const int SERIES_PA = 0;
        private const int SERIES_PAV = 1;
        private const int SERIES_3rdParty = 2;

        /// <summary>
        /// Sensor capabilities read by GetSensorProfileInfo; null until that succeeds and reset to
        /// null by DisconnectSensor, so GetCalibratorProfileList returns nothing until a sensor is
        /// connected.
        /// </summary>
        private HITInstProfileInfo? _calibratorProfileInfo = null;

        /// <summary>
        /// The construction steps are: trim old logs, set a default auto-profile instrument
        /// selection, find the monitor index, then point native logging at CoreLogPath.
        /// </summary>
        public HITCalibrationControl(ZenviVel.Models.IDisplayModel currentDisplay,ILogger logger)
        {
            Logger = logger;
            CurrentDisplay = currentDisplay;
            // Trimming runs before native logging is pointed at the folder, keeping at most
            // MAX_LOGFILES - 1 existing files per name so the coming run's file makes the limit.
            // Directory.GetFiles throws if CoreLogPath does not exist, so the constructor needs
            // that folder.
            LogRollingControl($"HITTraceLog", MAX_LOGFILES);
            LogRollingControl($"ProArtM_TraceLog", MAX_LOGFILES);
            LogRollingControl($"HITInstLog", MAX_LOGFILES);
              
            // Starts with instrument type 0 and auto profile selection, with empty rather than
            // null paths, until ConnectSensor stores a real selection.
            _instData.instType = 0;
            _instData.instProfileIndx = 0;
            _instData.instProfileSelect = (int)CalibratorProfileType.INST_PROFILE_AUTO;
            _instData.instCustomizedProfilePathName = string.Empty;
            _instData.instProfilePath = string.Empty;

            // GetMonitorIndex may set LastError to -1, but the next assignment overwrites it; the
            // -1 index itself is what SoftwareConnectMonitor later checks.
            _currentDisplayIndex = GetMonitorIndex();

            // Construction continues after a failure here; the error is only logged and left in
            // LastError.
            LastError = ProArtSetLogPath(FileHelper.CoreLogPath);
            if (LastError != 0)
                Logger?.LogError("Set log path failed : {LastError}", LastError);
        }

        /// <summary>
        /// Calibrates each requested preset mode in order and returns one result per mode whose
        /// report file was found. Targets without preset data, or whose folder or screen setting
        /// fails, are skipped. The first native failure raises an error event and stops the
        /// remaining modes, returning what was gathered so far.
        /// </summary>
        public List<CalibrationResult> CalibratePresetMode(ICalibrationData data, ZenviVelInterface apiInterface)
        {
            //Set Current Display
            AppEventManager.Instance.CurrentModel = CurrentDisplay;
            List<CalibrationResult> l = new List<CalibrationResult>();
            // Returns an empty list, not null, when no sensor is connected or no presets are
            // requested, so callers can always enumerate the result.
            if( _calibratorConfig == null)
            {
                Logger?.LogError("Calibrator is not connected.");
                return l;
            }
            //Check preset mode
            if (data.PresetModeTarget == null)
                return l;

            Logger?.LogInformation("CalibratePresetMode: {PresetModeTarget}", string.Join(",", data.PresetModeTarget));

            //Preset Mode Calibration
            foreach (var target in data.PresetModeTarget)
            {
                // Looks up the mode's preset definition by model name and mode number; a null
                // means this model has no such preset, and the mode is skipped without an error.
                var modelData = PresetModeHelper.GetPresetModeTarget(data.ModelName, target);
                if (modelData == null)
                {
                    continue;
                }

                Logger?.LogInformation("Calibrating Mode [{PresetModeName}]", modelData.PresetModeName);
                //Generate Command Data
                string outputPath = Path.Combine(FileHelper.PresetTempPath, modelData.PresetModeName)  + Path.DirectorySeparatorChar;
                try
                {
                    Directory.CreateDirectory(outputPath);
                }
                catch (Exception e)
                {
                    Logger?.LogError(e, "Create directory failed. {PresetModeTempPath}", outputPath);
                    continue;
                }

                // mode carries the raw preset number from the request; the file names are shared
                // constants, and each preset is kept apart only by its folder.
                HITProArtCommonData cmdData = new HITProArtCommonData
                {
                    mode = target,
                    caliDataName = FileHelper.HITCalibrationData,
                    outputPath = outputPath,
                    reportName = FileHelper.HITCalibrationReport,
                    iccNameNoExt = "iccProfile",
                };
                
                //Screen Info
                var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
                // The screen setting is read again for each preset, so a mode change during a long
                // multi-preset run is picked up by the next preset.
                if (currentScreenSetting == null)
                {
                    Logger?.LogError("Get current setting failed.");
                    continue;
                }

                HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
                {
                    resW = currentScreenSetting.Width,
                    resH = currentScreenSetting.Height,
                    scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                    monitorIndx = _currentDisplayIndex
                };

                // Built from the caller's parameter rather than _instData, so the profile in
                // data.CalibratorParameter decides the instrument profile for this run.
                HITProArtInstData sensorDataIn = GetCalibratorConfig(data.CalibratorParameter);

                string cmdDataString = JsonConvert.SerializeObject(cmdData, Formatting.Indented);
                string sensorDataString = JsonConvert.SerializeObject(sensorDataIn, Formatting.Indented);
                string scrInfoString = JsonConvert.SerializeObject(scrInfo, Formatting.Indented);
                Logger?.LogInformation(cmdDataString);
                Logger?.LogInformation(sensorDataString);
                Logger?.LogInformation(scrInfoString);

                // The event goes out before the blocking native call, so listeners learn which
                // preset is starting before its patterns appear.
                AppEventManager.Instance.SendPresetModeCalibrateEvent(target);
                LastError = PresetModeStartCali(ref sensorDataIn, ref cmdData, ref apiInterface, scrInfo);
                
                if (LastError == 0)
                {
                    CalibrationResult result = new CalibrationResult
                    {
                        Calibrator = _calibratorConfig.InstrumentType.GetCalibratorName(),
                        ColorTarget = modelData.GetDefaultTarget(),
                        ModelName = data.ModelName,
                        SerialNumber = data.SerialNumber,
                    };

                    //Get Report Path
                    string reportFilePath = FindPresetModeReportPath(outputPath);
                    if (reportFilePath != null)
                    {
                        result.ImportFromResultFile(reportFilePath,true);
                        l.Add(result);
                    }
                }
                else
                {
                    // PresetModeHelper.PresetModeDict gives the display name for the failing mode
                    // number to the error event.
                    AppEventManager.Instance.SendErrorEvent(LastError, 
                        PresetModeHelper.PresetModeDict[target]);
                    // Stops at the first failing preset; modes after it are not attempted and
                    // results already gathered are still returned.
                    break;
                }
            }
            return l;
        }

        /// <summary>
        /// Runs one user mode calibration and returns its result read from the report in
        /// UserTempPath, or null on any failure with LastError set by the step that failed. The
        /// order is: clean temp folder, check sensor and target, build command, user mode and
        /// screen structs, run the native flow, read the report.
        /// </summary>
        public CalibrationResult CalibrateUserMode(ICalibrationData data, ZenviVelInterface apiInterface)
        {
            //Set Current Display
            AppEventManager.Instance.CurrentModel = CurrentDisplay;    
            Logger?.LogInformation($"CalibrateUserMode: {data.UserModeTarget?.Mode}");
            
            //Clean Temp Path
            FileHelper.CleanTempDir(FileHelper.UserTempPath, true, null);

            if (_calibratorConfig == null)
            {
                Logger?.LogError("Calibrator is not connected.");
                return null;
            }

            //Check User mode
            if (data.UserModeTarget == null)
            {
                // -300 marks a missing user mode target; the same code is used by the software
                // calibration entry points.
                LastError = -300;
                return null;
            }

            // mode is the native user mode number taken from the target unchanged; it is not
            // translated through _userModeIndexMap.
            HITProArtCommonData cmdData = new HITProArtCommonData
            {
                mode = data.UserModeTarget.Mode,
                caliDataName = FileHelper.HITCalibrationData,
                outputPath = FileHelper.UserTempPath,
                reportName = FileHelper.HITCalibrationReport,
                iccNameNoExt = "iccProfile",
            };
            HITProArtUserModeData uData = GenerateUserModeData(data.UserModeTarget);

            //UC
            switch(data.UserModeTarget.UniformityTarget)
            {
                case UniformityConfig.Uniformity_3x3:
                case UniformityConfig.Uniformity_5x5:
                    uData.ucStatusType = (int)UnifomityStatus.UC_ON_USER;
                    uData.ucDataIniPath = FileHelper.UniformityPath;
                    uData.ucDataIniName = "ucData.ini";
                    break;
                case UniformityConfig.Uniformity_Off:
                    uData.ucStatusType = (int)UnifomityStatus.UC_OFF;
                    uData.ucDataIniPath = "";
                    uData.ucDataIniName = "";
                    break;
                case UniformityConfig.Uniformity_Factory:
                    uData.ucStatusType = (int)UnifomityStatus.UC_ON_FACTORY;
                    uData.ucDataIniPath = "";
                    uData.ucDataIniName = "";
                    break;
            }


            //Screen Info
            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return null;
            }
            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };

            //Sensor Data
            var sensorDataIn = GetCalibratorConfig(data.CalibratorParameter);

            Logger?.LogInformation("UserModeData\n{UserModeData}", JsonConvert.SerializeObject(uData));
            Logger?.LogInformation("CommandData\n" + JsonConvert.SerializeObject(cmdData));
            Logger?.LogInformation("InstrumentData\n" + JsonConvert.SerializeObject(sensorDataIn)); 
            Logger?.LogInformation("ScreenInfo\n" + JsonConvert.SerializeObject(scrInfo));

            // Only this native call is guarded; an exception from marshalling or the native
            // library becomes LastError -1 plus an error event, instead of propagating.
            try
            {
                AppEventManager.Instance.SendUserModeCalibrateEvent(data.UserModeTarget);
                LastError = UserModeStartCali(ref uData, ref sensorDataIn, ref cmdData, ref apiInterface, scrInfo);
            }
            catch (Exception e)
            {
                AppEventManager.Instance.SendErrorEvent(-1,"UserMode");
                Logger?.LogError(e,"UserModeStartCali failed.");
                LastError = -1;
                return null;
            }

            if (LastError == 0)
            {
                //Print Report
                CalibrationResult result = new CalibrationResult
                {
                    ModelName = data.ModelName,
                    SerialNumber = data.SerialNumber,
                    ColorTarget = data.UserModeTarget,
                    Calibrator = _calibratorConfig.InstrumentType.GetCalibratorName()
                };
                // Joins UserTempPath and the report name with no separator, so UserTempPath must
                // end with one.
                result.ImportFromResultFile(FileHelper.UserTempPath + FileHelper.HITCalibrationReport,true);

                return result;
            }
            else
            {
                AppEventManager.Instance.SendErrorEvent(LastError, "UserMode");
            }
            return null;
        }
               
        /// <summary>
        /// Connects the native layer to a monitor by model name and checks the serial number it
        /// reports. With forceConnect true (the default) a mismatched serial still counts as
        /// connected; with false the monitor is disconnected again and LastError becomes -1000.
        /// </summary>
        public bool ConnectMonitor(string modelName, string serialNumber, bool forceConnect = true)
        {
            //Connect Monitor
            StringBuilder sn = new StringBuilder(16);
            Logger?.LogInformation("Try to Connect Display: {ModelName}, {SN}", modelName, serialNumber);
            Logger?.LogInformation("Detect is LampArraySerive running: {Status}",
                LampArrayMonitor.IsLampArrayRunning());
            LastError = ConnectProArt(modelName,sn);
            if (LastError == 0)
            {
                Logger?.LogInformation("Display Connected: {ConnectedModel}, {ConnectedSN}",
                    modelName, sn.ToString());

                //Check if the monitor is the same as the one in the config.
                if (serialNumber.Equals(sn.ToString().Trim()))
                {
                    IsMonitorConnected = true;
                    return true;
                }
                else
                {
                    Logger?.LogWarning("Connect monitor failed : Different ModelName or SerialNumber");

                    if (forceConnect)
                    {
                        Logger?.LogWarning("Skip ModelName & Serial Number Check.");
                        IsMonitorConnected = true;
                        return true;
                    }
                    else
                    {
                        //Treat as disconnected, force disconnect monitor
                        DisconnectProArt();
                        LastError = -1000;
                        return false;
                    }
                }
            }
            else
            {
                Logger?.LogError($"Connect monitor failed : {LastError}");
            }
            return false;
        }

        /// <summary>
        /// Connects the sensor type named in the parameter and then reads its profile capabilities.
        /// A failure at either step calls DisconnectSensor, which leaves the object in the
        /// not-connected state.
        /// </summary>
        public bool ConnectSensor( CalibratorConnectParameter connectParameter)
        {
            Logger?.LogInformation("ConnectSensor: {Parameter}", JsonConvert.SerializeObject(connectParameter, Formatting.Indented));
            // A sensor of the same type that is already connected is disconnected first, so the
            // connect below starts fresh; a different type goes straight to ConnectInstrument.
            if(IsSensorConnected && _instData.instType == connectParameter.InstrumentType.GetCalibratorType())
            {
                DisconnectSensor();
            }

            HITProArtInstData instData;
            instData = new HITProArtInstData();
            // Connection always uses INST_PROFILE_INITIAL (6); the real profile is applied later
            // through SetCalibraotrProfile or per calibration through GetCalibratorConfig.
            instData.instProfileSelect = (int)CalibratorProfileType.INST_PROFILE_INITIAL;
            instData.instCustomizedProfilePathName = string.Empty;
            instData.instProfilePath = string.Empty;
            instData.instType = connectParameter.InstrumentType.GetCalibratorType();

            Logger?.LogInformation("InstData: {Parameter}", JsonConvert.SerializeObject(instData, Formatting.Indented));

            LastError = ConnectInstrument( ref instData);
            if (LastError == 0)
            {
                // State is committed before the profile query because GetSensorProfileInfo needs
                // IsSensorConnected to be true.
                _instData = instData;
                _calibratorConfig = connectParameter;
                IsSensorConnected = true;

                //Get Profile List
                if (GetSensorProfileInfo())
                {
                    return true;
                }
                else
                {
                    // DisconnectSensor clears the stored parameter and capabilities, but it also
                    // overwrites LastError with the disconnect result.
                    DisconnectSensor();
                    return false;
                }
                

            }
            else
            {
                Logger?.LogError($"Connect Sensor Failed. Type:{connectParameter.InstrumentType.GetCalibratorType()}, Error {LastError}");
                // The connect error code is logged first because this DisconnectSensor call
                // replaces LastError.
                DisconnectSensor();
                return false;
            }
            
        }

        /// <summary>
        /// Caches the sensor's profile capabilities in _calibratorProfileInfo for
        /// GetCalibratorProfileList; it is called only from ConnectSensor, after the connected flag
        /// is set.
        /// </summary>
        private bool GetSensorProfileInfo()
        {
            if (!IsSensorConnected)
            {
                Logger?.LogError($"Calibrator is not connected.");
                return false;
            }

            HITInstProfileInfo pInstProfileInfo;
            pInstProfileInfo = new HITInstProfileInfo();
            LastError = GetProfileInfo(ref pInstProfileInfo);
            if (LastError == 0)
            {
                _calibratorProfileInfo = pInstProfileInfo;
                Logger?.LogInformation($"Sensor Profile Info\n" + JsonConvert.SerializeObject(pInstProfileInfo));
                return true;
            }
            else
            {
                Logger?.LogError($"Get sensor profile info faile. Error: {LastError}");
                return false;
            }
        }

        /// <summary>
        /// Builds the profile choices the connected sensor offers: an Auto entry if supported, then
        /// the channel, CMF, matrix and match lists in that order. Each entry's ProfileIndexType
        /// and ProfileChannel are what SetCalibraotrProfile and GetCalibratorConfig later send as
        /// instProfileSelect and instProfileIndx.
        /// </summary>
        public List<CalibratorProfile> GetCalibratorProfileList()
        {
            // The StringBuilder is reused for every description and cleared before each native
            // call; its capacity is the buffer the native call writes into.
            StringBuilder pDesc = new StringBuilder(256);
            List<CalibratorProfile> profiles = new List<CalibratorProfile>();
            // Reused as the length output of every GetProfileDesc call, so each name is cut to the
            // length the native side reported for that entry.
            int texLength = 0;
            if (!IsSensorConnected)
            {
                Logger?.LogError($"Calibrator is not connected.");
                return profiles;
            }

            if(_calibratorProfileInfo == null)
            {
                Logger?.LogError($"Calibrator profile info is not available.");
                return profiles;
            }

            //add auto profile
            if (1==_calibratorProfileInfo?.isSupportAutoProfile)
            {
                // ProfileIndexType is set to 1 here, but the TYPE_AUTO profile type makes both
                // SetCalibraotrProfile and GetCalibratorConfig send selection 0 and ignore it.
                profiles.Add(new CalibratorProfile
                {
                    ProfileType = ZenviVel.Calibrator.CalibratorProfileType.TYPE_AUTO,
                    ProfileChannel = 0,
                    ProfileIndexType = 1,
                    ProfileName = "Auto",
                    ProfilePath = "",
                });
            }

            // A sensor that cannot show lists still gets the Auto entry added above, if it
            // supports auto profiles.
            if (0 == _calibratorProfileInfo?.isSupportShowList)
            {
                Logger?.LogInformation($"Calibrator does not support profile list.");
                return profiles;
            }


            //index profile list
            if ((int)HITCalibrationControl.CalibratorProfileType.INST_PROFILE_BY_CHANNEL_INDEX == _calibratorProfileInfo?.isSupportSetChIdx)
            {
                //(PROFILE_TYPE_CHANNEL = 1)
                for(int i=0;i < _calibratorProfileInfo?.chListCount;i++)
                {
                    pDesc.Clear();
                    // List code 1 asks for channel descriptions; codes 2, 3 and 4 below ask for
                    // CMF, matrix and match descriptions, matching the enum values stored as
                    // ProfileIndexType.
                    LastError = GetProfileDesc(1, i, pDesc, ref texLength);
                    if (LastError == 0)
                    {
                        CalibratorProfile profile = new CalibratorProfile
                        {
                            ProfileType = ZenviVel.Calibrator.CalibratorProfileType.TYPE_INDEX,
                            ProfileIndexType = (int)CalibratorProfileType.INST_PROFILE_BY_CHANNEL_INDEX,
                            ProfileChannel = i,
                            ProfileName = pDesc.ToString().Substring(0,texLength)
                        };

                        profiles.Add(profile);
                    }
                    else
                    {
                        // A failing index is logged and skipped, so the list can have gaps while
                        // ProfileChannel still holds the native index i.
                        Logger?.LogError($"Get channel index profile description failed. Index: {i}, Error: {LastError}");
                    }
                }
            }

            if (1 == _calibratorProfileInfo?.isSupportSetCMFIdx)
            {
                //(PROFILE_TYPE_CMF = 2)
                for (int i = 0; i < _calibratorProfileInfo?.CMFListCount; i++)
                {
                    pDesc.Clear();
                    LastError = GetProfileDesc(2, i, pDesc, ref texLength);
                    if (LastError == 0)
                    {
                        CalibratorProfile profile = new CalibratorProfile
                        {
                            ProfileType = ZenviVel.Calibrator.CalibratorProfileType.TYPE_INDEX,
                            ProfileIndexType = (int)CalibratorProfileType.INST_PROFILE_BY_CMF_INDEX,
                            ProfileChannel = i,
                            ProfileName = pDesc.ToString().Substring(0,texLength)
                        };

                        profiles.Add(profile);
                    }
                    else
                    {
                        Logger?.LogError($"Get CMF index profile description failed. Index: {i}, Error: {LastError}");

                    }
                }
            }

            if (1 == _calibratorProfileInfo?.isSupportSetMatrixIdx)
            {
                //(PROFILE_TYPE_MATRIX = 3)
                for (int i = 0; i < _calibratorProfileInfo?.matrixListCount; i++)
                {
                    pDesc.Clear();
                    LastError = GetProfileDesc(3, i, pDesc, ref texLength);
                    if (LastError == 0)
                    {
                        CalibratorProfile profile = new CalibratorProfile
                        {
                            ProfileType = ZenviVel.Calibrator.CalibratorProfileType.TYPE_INDEX,
                            ProfileIndexType = (int)CalibratorProfileType.INST_PROFILE_BY_MATRIX_INDEX,
                            ProfileChannel = i,
                            ProfileName = pDesc.ToString().Substring(0, texLength)
                        };

                        profiles.Add(profile);
                    }
                    else
                    {
                        Logger?.LogError($"Get matrix index profile description failed. Index: {i}, Error: {LastError}");

                    }
                }
            }

            if(1 == _calibratorProfileInfo?.isSupportSetMatchIdx)
            {
                //(PROFILE_TYPE_MATCH = 4)
                for (int i = 0; i < _calibratorProfileInfo?.matchListCount; i++)
                {
                    pDesc.Clear();
                    LastError = GetProfileDesc(4, i, pDesc, ref texLength);
                    if (LastError == 0)
                    {
                        CalibratorProfile profile = new CalibratorProfile
                        {
                            ProfileType = ZenviVel.Calibrator.CalibratorProfileType.TYPE_INDEX,
                            ProfileIndexType = (int)CalibratorProfileType.INST_PROFILE_BY_MATCH_INDEX,
                            ProfileChannel = i,
                            ProfileName = pDesc.ToString()
                        };

                        profiles.Add(profile);
                    }
                    else
                    {
                        Logger?.LogError($"Get match index profile description failed. Index: {i}, Error: {LastError}");
                    }
                }
            }

            return profiles;
        }

        /// <summary>
        /// Applies a profile chosen from GetCalibratorProfileList to the connected sensor, keeping
        /// the current instrument type. It replaces _instData only when the native call accepts the
        /// selection.
        /// </summary>
        public bool SetCalibraotrProfile(CalibratorProfile profile)
        {
            HITProArtInstData instData = new HITProArtInstData();
            instData.instType = _instData.instType;

            switch (profile.ProfileType)
            {
                case ZenviVel.Calibrator.CalibratorProfileType.TYPE_AUTO:
                    // 0 is INST_PROFILE_AUTO; the path strings stay null in this case and in the
                    // index case, rather than the empty strings GetCalibratorConfig uses.
                    instData.instProfileSelect = 0;
                    break;

                case ZenviVel.Calibrator.CalibratorProfileType.TYPE_PATH:
                    // 5 is INST_PROFILE_BY_INPUT_PATH: the profile's folder and file name go to
                    // native code as ANSI strings.
                    instData.instProfileSelect = 5;
                    instData.instProfilePath = profile.ProfilePath;
                    instData.instCustomizedProfilePathName = profile.ProfileName;
                    break;

                case ZenviVel.Calibrator.CalibratorProfileType.TYPE_INDEX:
                    // ProfileIndexType holds the list code (1 to 4) and ProfileChannel the index
                    // inside that list, as GetCalibratorProfileList stored them.
                    instData.instProfileSelect = profile.ProfileIndexType;
                    instData.instProfileIndx = profile.ProfileChannel;
                    break;
            }

            LastError = SetInstProfileData(ref instData);
            if (LastError == 0)
            {
                _instData = instData;
                return true;
            }
            else
            {
                Logger?.LogError($"Set profile description failed. Error: {LastError}, Profile: {JsonConvert.SerializeObject(profile, Formatting.Indented)}");
                return false;
            }
        }
        public bool CalibratorZeroCalibration()
        {
            LastError = SetInstZeroCal();
            if (LastError == 0)
            {
                return true;
            }
            else
            {
                Logger?.LogError($"Zero Calibration failed. Error: {LastError}");
                return false;
            }
        }

        /// <summary>
        /// Clears IsMonitorConnected only when the native disconnect succeeds; on failure the flag
        /// stays true and the code stays in LastError.
        /// </summary>
        public bool DisconnectMonitor() 
        {
            Logger?.LogInformation("DisconnectMonitor");
            LastError = DisconnectProArt();
            if(LastError == 0)
            {
                IsMonitorConnected = false;
                return true;
            }
            return false; 
        }

        /// <summary>
        /// On success it clears the flag, the stored parameter and the cached capabilities
        /// together, which disables the calibration flows and the profile list until the next
        /// ConnectSensor.
        /// </summary>
        public bool DisconnectSensor()
        {
            Logger?.LogInformation("DisconnectSensor");

            LastError = DisconnectInst();
            if (LastError == 0)
            {
                IsSensorConnected = false;
                _calibratorConfig = null;
                _calibratorProfileInfo = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes calibration data for one preset from filePath to the monitor, reading the file
        /// named by HITCalibrationData plus .ini. isLastData becomes the isSaveAllToFlash switch (1
        /// or 0), so callers set it on the last preset of a batch.
        /// </summary>
        public bool ApplyPresetMode(int index, string filePath, bool isLastData)
        {
            //Apply Mode
            Logger?.LogInformation("ApplyPresetMode: {Index}, {FilePath}, {IsLastData}", index, filePath, isLastData);

            // DummyInterface is passed because saving needs no patterns shown; its callbacks do
            // nothing and report success.
            LastError = SavePresetMode(index, filePath , FileHelper.HITCalibrationData  + ".ini", isLastData ? 1 : 0, ref DummyInterface);
            if (LastError != 0)
            {
                Logger?.LogError("Apply preset mode data failed. Index: {Index}, FilePath: {FilePath}, Error: {LastError}", index, filePath, LastError);
            }

            return (LastError == 0);
        }

        /// <summary>
        /// Writes saved user mode data to the monitor slot given by index, with the
        /// isSpecifiedUserMode switch set to 1. The index goes to native code unchanged, with no
        /// translation through _userModeIndexMap.
        /// </summary>
        public bool ApplyUserMode(int index, string filePath)
        {
            Logger?.LogInformation($"ApplyUserMode: {index}, {filePath}");

            LastError = SaveSpecifiedUserMode(filePath,FileHelper.HITCalibrationData + ".ini",1, index, ref DummyInterface);
            if (LastError != 0)
            {
                Logger?.LogError($"Apply user mode data failed. Index: {index}, filePath: {filePath}, Error: {LastError}");
            }


            return (LastError == 0);
        }

        /// <summary>
        /// Drives the warm-up brightness adjustment toward a nits value (brightness type 1); the
        /// sibling below sends type 0 for a limited target.
        /// </summary>
        public bool SetWarmUpBrightnessNits(int mode, int target, ZenviVelInterface apiInterface)
        {
            Logger?.LogInformation($"SetWarmUpBrightnessNits: {mode}, {target}");

            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return false;
            }

            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };

            //Warm Up Mode
            LastError = WarmUpBrightnessAdjust(mode,(int)BrightnessType.BRIGHTNESS_NITS, target, ref apiInterface, scrInfo);
            
            if (LastError != 0)
            {
                Logger?.LogError($"Set Warmup Brightness failed. Mode: {mode}, Target: {target} nits, Error: {LastError}");
            }

            return (LastError == 0);
        }

        /// <summary>
        /// Same flow as SetWarmUpBrightnessNits but sends BRIGHTNESS_LIMITED (0); the log labels
        /// the target as a percentage.
        /// </summary>
        public bool SetWarmUpBrightnessLimited(int mode, int target, ZenviVelInterface apiInterface)
        {
            Logger?.LogInformation($"SetWarmUpBrightnessLimited: {mode}, {target}");

            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return false;
            }

            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };

            //Warm Up Mode
            LastError = WarmUpBrightnessAdjust(mode, (int)BrightnessType.BRIGHTNESS_LIMITED, target, ref apiInterface, scrInfo);

            if (LastError != 0)
            {
                Logger?.LogError($"Set Warmup Brightness failed. Mode: {mode}, Target: {target} %, Error: {LastError}");
            }

            return (LastError == 0);
        }

        /// <summary>
        /// Prepares the monitor for sensor correlation: isUcOn picks factory uniformity (1) or off
        /// (0), and isLowLight becomes correlation mode 1 or 0. It uses DummyInterface, so no
        /// pattern callbacks reach the caller.
        /// </summary>
        public bool SettingCorrelationEnv(bool isUcOn, bool isLowLight)
        {
            Logger?.LogInformation($"isUcOn: {isUcOn}, isLowLight: {isLowLight}");

            //Screen Info
            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return false;
            }
            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };

            //Sensor Correlation Environment Setting
            LastError = SensorCorrEnvSetting(isUcOn == true ? (int)UnifomityStatus.UC_ON_FACTORY : (int)UnifomityStatus.UC_OFF,
                                            isLowLight == true ? 1 : 0,
                                            ref DummyInterface,
                                            scrInfo);
            if (LastError != 0)
            {
                Logger?.LogError($"Set Correlation Enviroment failed. isUcOn: {isUcOn} isLowLight: {isLowLight}, Error: {LastError}");
            }

            return (LastError == 0);
        }

        /// <summary>
        /// Resets several preset modes in one native call, passing the mode numbers as a plain
        /// array plus its length; an empty list sends length 0.
        /// </summary>
        public bool ResetPresetMode(List<int> modeIndexList)
        {
            Logger?.LogInformation("ResetPresetMode: " + string.Join(",",modeIndexList));
            int[] modeList = modeIndexList.ToArray();
            LastError = ResetMultiPresetMode(modeList, modeList.Length);
            if (LastError != 0)
            {
                Logger?.LogError($"Reset PresetMode Failed: {LastError}. Mode List: {string.Join(",", modeIndexList)}");
            }

            return (LastError == 0);
        }

        /// <summary>
        /// Reads the sensor correlation and uniformity support flags. Only a native value of
        /// exactly 1 counts as true, and on failure the ref arguments keep the caller's values.
        /// </summary>
        public bool GetCorrelationSupport(ref bool isSupportCorrelation, ref bool isSupportUc)
        {
            Logger?.LogInformation("GetCorrelationSupport");

            int supportCorrelation = 0;
            int supportUc = 0;
            LastError = GetSensorCorrInfor(ref supportCorrelation, ref supportUc);
            if(LastError != 0)
            {
                Logger?.LogError($"Get Correlation Support failed. Error: {LastError}");
                return false;
            }

            isSupportCorrelation = supportCorrelation == 1;
            isSupportUc = supportUc == 1;

            return true;
        }

        /// <summary>
        /// Passes the three native outputs through unchanged and does not touch LastError, unlike
        /// the other query methods.
        /// </summary>
        public bool GetEmbeddedSensorSupport(ref int hasEmbeddedSensor, ref int isSupportSensorCorr, ref int sensorLocation)
        {
            return (0 == GetEmbeddedSensorInfor(ref hasEmbeddedSensor, ref isSupportSensorCorr,ref sensorLocation));
        }

        /// <summary>
        /// Runs sensor correlation, choosing one of three native paths. If the embedded sensor
        /// reports method 2, it calls SensorCorrStart_Briveria. Otherwise it calls SensorCorrStart
        /// with built-in reference data for ordinary calibrators, or with caller-supplied pattern
        /// and XYZ rows for OtherCalibratorConfig. Logs go under CorrelationLogPath, in a UCOn or
        /// UCOff sub-folder on the SensorCorrStart paths.
        /// </summary>
        public bool StartCorrelation(bool uniformityStatus,ZenviVelInterface apiInterface, ICorrelationData correlationData)
        {
            string correlationLogPath = string.Empty;
            int isUcOn = uniformityStatus ? 1 : 0;
            int hasEmbeddedSensor = 0;
            int isSupportSensorCorr = 0;
            int sensorLocation = 0;

            if (!Directory.Exists(FileHelper.CorrelationLogPath))
            {
                Directory.CreateDirectory(FileHelper.CorrelationLogPath);
            }

            //Screen Info
            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return false;
            }
            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };

            // The embedded sensor query decides the path below; its failure ends the method before
            // any measuring.
            LastError = GetEmbeddedSensorInfor(ref hasEmbeddedSensor, ref isSupportSensorCorr, ref sensorLocation);
            if (LastError != 0)
            {
                Logger?.LogError("Get sensor info failed. ErrorCode = {ErrorCode}", LastError);
                return false;
            }

            Logger?.LogInformation("Correlation Method: {Method}", isSupportSensorCorr);
            // Method 2 uses model-specific asset data and writes only to the correlation log
            // folder, so the file names in the command struct are left empty and uniformity status
            // is not used.
            if (2 == isSupportSensorCorr)
            {
                HITProArtSensorCorrData manualSensorData = new HITProArtSensorCorrData
                {
                    //the native library requires an absolute path
                    SensorIniPath = Path.GetFullPath(FileHelper.AssetPath) + Path.DirectorySeparatorChar,
                };
                
                HITProArtCommonData cmdData = new HITProArtCommonData
                {
                    mode = 0,
                    caliDataName = "",
                    outputPath = FileHelper.CorrelationLogPath + Path.DirectorySeparatorChar,
                    reportName = "",
                    iccNameNoExt = "",
                };
                
                LastError = SensorCorrStart_Briveria(correlationData.ModelName, ref manualSensorData, ref cmdData, ref apiInterface, scrInfo);
                return (LastError == 0);
            }
            else
            {
                if (uniformityStatus)
                {
                    // Separate folders keep correlation output measured with uniformity on and off
                    // apart; the backslash literal gives the combined path a trailing separator
                    // for the native file names.
                    correlationLogPath = Path.Combine(FileHelper.CorrelationLogPath, "UCOn\\");
                }
                else
                {
                    correlationLogPath = Path.Combine(FileHelper.CorrelationLogPath, "UCOff\\");
                }

                if (!Directory.Exists(correlationLogPath))
                {
                    Directory.CreateDirectory(correlationLogPath);
                }

                if (!(correlationData.CalibratorParameter.InstrumentType is OtherCalibratorConfig))
                {
                    // Non-custom calibrators use the native reference data: the
                    // customized-reference switch is 0, the arrays are 1x3 placeholders, and the
                    // row count is 0. isSave is always 1 here.
                    LastError = SensorCorrStart(correlationLogPath,
                                                "SensorData.csv",
                                                "CalibraorGolden.csv",
                                                ref apiInterface,
                                                scrInfo,
                                                0,
                                                new int[1, 3],
                                                new double[1, 3],
                                                0,
                                                1,
                                                isUcOn);
                   
                }
                else
                {
                    // arrInput
                    int[,] sensorCorrRgbData;
                    // arrOutput
                    double[,] sensorCorrG2SXyzData;
                    int checkCnt = 0;

                    // The rows come from the list matching the uniformity state; a missing list
                    // returns false without changing LastError.
                    if (uniformityStatus)
                    {
                        if (correlationData.UcOnCorrelationData == null)
                        {
                            return false;
                        }

                        checkCnt = correlationData.UcOnCorrelationData.Count;
                        // One row per correlation point: for example 2 points give int[2,3] of
                        // R,G,B and double[2,3] of X,Y,Z. Row i pairs the pattern shown with its
                        // reference measurement, and checkCnt tells native code how many rows to
                        // read.
                        sensorCorrRgbData = new int[checkCnt,3];
                        sensorCorrG2SXyzData = new double[checkCnt,3];

                        for (int i = 0; i < correlationData.UcOnCorrelationData.Count; i++)
                        {
                            sensorCorrRgbData[i, 0] = correlationData.UcOnCorrelationData[i].PattenData.R;
                            sensorCorrRgbData[i, 1] = correlationData.UcOnCorrelationData[i].PattenData.G;
                            sensorCorrRgbData[i, 2] = correlationData.UcOnCorrelationData[i].PattenData.B;

                            sensorCorrG2SXyzData[i, 0] = correlationData.UcOnCorrelationData[i].ColorData.X;
                            sensorCorrG2SXyzData[i, 1] = correlationData.UcOnCorrelationData[i].ColorData.Y;
                            sensorCorrG2SXyzData[i, 2] = correlationData.UcOnCorrelationData[i].ColorData.Z;
                        }
                    }
                    else
                    {
                        if (correlationData.UcOffCorrelationData == null)
                        {
                            return false;
                        }

                        checkCnt = correlationData.UcOffCorrelationData.Count;
                        sensorCorrRgbData = new int[checkCnt, 3];
                        sensorCorrG2SXyzData = new double[checkCnt, 3];

                        for (int i = 0; i < correlationData.UcOffCorrelationData.Count; i++)
                        {
                            sensorCorrRgbData[i, 0] = correlationData.UcOffCorrelationData[i].PattenData.R;
                            sensorCorrRgbData[i, 1] = correlationData.UcOffCorrelationData[i].PattenData.G;
                            sensorCorrRgbData[i, 2] = correlationData.UcOffCorrelationData[i].PattenData.B;

                            sensorCorrG2SXyzData[i, 0] = correlationData.UcOffCorrelationData[i].ColorData.X;
                            sensorCorrG2SXyzData[i, 1] = correlationData.UcOffCorrelationData[i].ColorData.Y;
                            sensorCorrG2SXyzData[i, 2] = correlationData.UcOffCorrelationData[i].ColorData.Z;
                        }
                    }

                    LastError = SensorCorrStart(correlationLogPath,
                        "SensorData.csv",
                        "CalibraorGolden.csv",
                        ref apiInterface,
                        scrInfo,
                        1,
                        sensorCorrRgbData,
                        sensorCorrG2SXyzData,
                        checkCnt,
                        1,
                        isUcOn);
                }

                return (LastError == 0);
            }
        }

        /// <summary>
        /// Connects the native software-calibration layer to CurrentDisplay by model and serial. It
        /// needs a screen setting and a monitor index found at construction, and it picks the
        /// series code from the display's support type.
        /// </summary>
        public bool SoftwareConnectMonitor()
        {
            //Screen Info
            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return false;
            }

            // -1 means the constructor found no enumerated monitor matching this display's serial
            // and model, so no screen can be addressed.
            if (_currentDisplayIndex == -1)
            {
                Logger?.LogError($"Can not find display in enum list");
                LastError = -1;
                return false;
            }

            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };

            var supportType = DisplaySupportHelper.GetCalibrationSupportType(CurrentDisplay.ModelName);
            // Stays -1 for any support type not listed below, and is then passed to native code as
            // is.
            int modelSeriesType = -1;

            switch (supportType)
            {
                case DisplaySupportHelper.DDCSupportType.BRIVERIA_PASupportDDC:
                case DisplaySupportHelper.DDCSupportType.BRIVERIA_PANonSupportDDC:
                    modelSeriesType = SERIES_PA;
                    break;
                case DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesSupportDDC:
                    modelSeriesType = SERIES_PAV;
                    break;
                case DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesNonSupportDDC:
                case DisplaySupportHelper.DDCSupportType.ThirdParty:
                    modelSeriesType = SERIES_3rdParty;
                    break;
            }

            LastError = ConnectProArt_SwCali(CurrentDisplay.ModelName, CurrentDisplay.SerialNumber, modelSeriesType, scrInfo);

            Logger?.LogInformation("ConnectProArt_SwCali({ModelName}, {SN}): {Result}", 
                    CurrentDisplay.ModelName, CurrentDisplay.SerialNumber, LastError);

            return (LastError == 0);
        }

        /// <summary>
        /// Ends the software-calibration connection opened by SoftwareConnectMonitor.
        /// </summary>
        public bool SoftwareDisconnectMonitor()
        {
            LastError =  DisconnectProArt_SwCali();
            Logger?.LogInformation("DisconnectProArt_SwCali: {Result}", LastError);
            return (LastError == 0);
        }

        /// <summary>
        /// Performs the initial measurement for software calibration, using ICC target data built
        /// from the user mode target. It empties SoftwareCalTempPath first, as StartCalibration
        /// also does, so files this step leaves there are removed when StartCalibration begins.
        /// </summary>
        public bool InitialMeasureEnviroment(ICalibrationData data, ZenviVelInterface apiInterface)
        {
            Logger?.LogInformation($"Start InitialMeasureEnviroment");
            FileHelper.CleanTempDir(FileHelper.SoftwareCalTempPath, true, null);

            if (data.UserModeTarget == null)
            {
                LastError = -300;
                return false;
            }
            // Built before the screen-setting check, so a missing setting still fails with -1
            // after the temp folder has been cleaned.
            HITProArtIccData iccData = GenerateIccData(data.UserModeTarget);


            //Screen Info
            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return false;
            }
            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };

            //Sensor Data
            var sensorDataIn = GetCalibratorConfig(data.CalibratorParameter);

            LastError = SwCaliEnvInitMeasure(ref iccData,ref sensorDataIn,ref apiInterface,scrInfo);
            return (LastError == 0);
        }

        /// <summary>
        /// Takes one luminance reading from the sensor; on failure it returns NaN, which callers
        /// must test with double.IsNaN because NaN never compares equal to itself.
        /// </summary>
        public double GetBrightnessFromSensor()
        {
            double lumi = 0.0;

            LastError = BrightnessMeasure(ref lumi);
            if(LastError == 0)
            {
                return lumi;
            }

            return Double.NaN;
        }

        /// <summary>
        /// Runs software calibration into SoftwareCalTempPath, writing the ICC profile named
        /// iccProfile and the report that StartValidation later reads. It returns only success or
        /// failure; the results stay on disk.
        /// </summary>
        public bool StartCalibration(ICalibrationData data, ZenviVelInterface apiInterface)
        {
            Logger?.LogInformation($"Start InitialMeasureEnviroment");
            FileHelper.CleanTempDir(FileHelper.SoftwareCalTempPath, true, null);

            if (data.UserModeTarget == null)
            {
                LastError = -300;
                return false;
            }
            HITProArtIccData iccData = GenerateIccData(data.UserModeTarget);


            //Screen Info
            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return false;
            }

            HITProArtCommonData cmdData = new HITProArtCommonData
            {
                mode = data.UserModeTarget.Mode,
                caliDataName = FileHelper.HITCalibrationData,
                outputPath = FileHelper.SoftwareCalTempPath,
                reportName = FileHelper.HITCalibrationReport,
                iccNameNoExt = "iccProfile",
            };

            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };

            //Sensor Data
            var sensorDataIn = GetCalibratorConfig(data.CalibratorParameter);

            Logger?.LogInformation("Start Software Calibration:");
            Logger?.LogInformation("ICC Data:\n{IccData}", JsonConvert.SerializeObject(iccData, Formatting.Indented));
            Logger?.LogInformation("Instrument Data:\n{InstData}", JsonConvert.SerializeObject(sensorDataIn, Formatting.Indented));
            Logger?.LogInformation("Command Data:\n{CommandData}", JsonConvert.SerializeObject(cmdData, Formatting.Indented));
            Logger?.LogInformation("ScreenInfo:\n{ScreenInfo}", JsonConvert.SerializeObject(scrInfo, Formatting.Indented));

            LastError = SwCaliStart(ref iccData, ref sensorDataIn, ref cmdData, ref apiInterface, scrInfo);
            Logger?.LogInformation("SwCaliStart result: {Result}",LastError);
            return (LastError == 0);
        }

        /// <summary>
        /// Measures the validation report for a software calibration and reads it from
        /// SoftwareCalTempPath, so it must follow a successful StartCalibration. It returns null if
        /// the screen setting or calibrator is missing, or if the measurement fails.
        /// </summary>
        public CalibrationResult StartValidation(ICalibrationData data,ZenviVelInterface apiInterface)
        {          
            //Screen Info
            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return null;
            }

            // Returns null without setting LastError, which still holds the previous call's code.
            if (_calibratorConfig == null)
            {
                Logger?.LogError("Cant't find calibrator");
                return null;
            }

            // Only the refresh rate is passed here, not a full screen-info struct.
            LastError = MeasureSwCaliReport(ref apiInterface, currentScreenSetting.DisplayFrequency);
            //Print Report
            if (LastError == 0)
            {
                CalibrationResult result = new CalibrationResult
                {
                    ModelName = data.ModelName,
                    SerialNumber = data.SerialNumber,
                    ColorTarget = data.UserModeTarget,
                    Calibrator = _calibratorConfig.InstrumentType.GetCalibratorName(),
                    CalibrationType = CalibrationType.Software
                };
                // Joins SoftwareCalTempPath and the report name directly, so that folder must end
                // with a separator; the result is marked as a software calibration.
                result.ImportFromResultFile(FileHelper.SoftwareCalTempPath + FileHelper.HITCalibrationReport,true);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Turns a calibrator parameter into the instrument struct used by every calibration flow.
        /// A null profile or TYPE_AUTO gives selection 0, TYPE_INDEX copies the list code and
        /// index, and TYPE_PATH gives selection 5 with the profile's path and name. Strings are
        /// empty, never null, except for the path case.
        /// </summary>
        private HITProArtInstData GetCalibratorConfig(CalibratorConnectParameter parameter)
        {
            HITProArtInstData instData;
            instData = new HITProArtInstData();
            instData.instType = parameter.InstrumentType.GetCalibratorType();
            if (parameter.Profile == null)
            {
                instData.instProfileSelect = (int)CalibratorProfileType.INST_PROFILE_AUTO;
                instData.instProfileIndx = 0;
                instData.instCustomizedProfilePathName = string.Empty;
                instData.instProfilePath = string.Empty;
            }
            else
            {
                switch (parameter.Profile.ProfileType)
                {
                    case ZenviVel.Calibrator.CalibratorProfileType.TYPE_AUTO:
                        instData.instProfileSelect = (int)CalibratorProfileType.INST_PROFILE_AUTO;
                        instData.instProfileIndx = 0;
                        instData.instCustomizedProfilePathName = string.Empty;
                        instData.instProfilePath = string.Empty;
                        break;

                    case ZenviVel.Calibrator.CalibratorProfileType.TYPE_INDEX:
                        instData.instProfileSelect = parameter.Profile.ProfileIndexType;
                        instData.instProfileIndx = parameter.Profile.ProfileChannel;
                        instData.instCustomizedProfilePathName = string.Empty;
                        instData.instProfilePath = string.Empty;
                        break;

                    case ZenviVel.Calibrator.CalibratorProfileType.TYPE_PATH:
                        instData.instProfileSelect = (int)CalibratorProfileType.INST_PROFILE_BY_INPUT_PATH;
                        instData.instProfileIndx = 0;
                        instData.instCustomizedProfilePathName = parameter.Profile.ProfileName;
                        instData.instProfilePath = parameter.Profile.ProfilePath;
                        break;
                }
            }

            return instData;
        }
        /// <summary>
        /// Converts a managed user mode target into the native struct: gamut code or custom
        /// primaries, EOTF, white point, and maximum and minimum brightness. Report generation is
        /// always on. It is static so CheckPrimaryXy can use it without a connection.
        /// </summary>
        private static HITProArtUserModeData GenerateUserModeData(UserModeTarget target)
        {
            HITProArtUserModeData uData;
            uData = new HITProArtUserModeData();
            uData.isGenReport = 1;
            if (target.IsCustomizedGamut)
            {
                uData.targetGamut = (int)GamutType.GAMUT_CUSTOMIZED;
                // The array is allocated at the 3 entries the struct's inline layout declares, in
                // red, green, blue order.
                uData.targetGamutXy = new GamutXy[3];
                uData.targetGamutXy[0].x = target.CustomizedRed.X;
                uData.targetGamutXy[0].y = target.CustomizedRed.Y;
                uData.targetGamutXy[1].x = target.CustomizedGreen.X;
                uData.targetGamutXy[1].y = target.CustomizedGreen.Y;
                uData.targetGamutXy[2].x = target.CustomizedBlue.X;
                uData.targetGamutXy[2].y = target.CustomizedBlue.Y;
            }
            else
            {
                // Rec_709 and sRGB share gamut 0; a Gamut value not listed leaves targetGamut at
                // 0, which is also sRGB.
                switch (target.TargetGamut)
                {
                    case Gamut.Rec_709:
                    case Gamut.sRGB:
                        uData.targetGamut = (int)GamutType.GAMUT_SRGB;
                        break;
                    case Gamut.Adobe_RGB:
                        uData.targetGamut = (int)GamutType.GAMUT_ADOBE;
                        break;
                    case Gamut.DCI_P3:
                        uData.targetGamut = (int)GamutType.GAMUT_DCI;
                        break;
                    case Gamut.BT_2020:
                        uData.targetGamut = (int)GamutType.GAMUT_REC2020;
                        break;
                    case Gamut.Panel_Native:
                        uData.targetGamut = (int)GamutType.GAMUT_NATIVE;
                        break;
                    case Gamut.EBU:
                        uData.targetGamut = (int)GamutType.GAMUT_EBU;
                        break;
                    case Gamut.SMPTE_C:
                        uData.targetGamut = (int)GamutType.GAMUT_SMPTE_C;
                        break;
                }
                // Standard gamuts still need a 3-entry array for the inline layout, so it is
                // filled with zeros.
                uData.targetGamutXy = new GamutXy[3];

                uData.targetGamutXy[0].x = 0.0;
                uData.targetGamutXy[0].y = 0.0;
                uData.targetGamutXy[1].x = 0.0;
                uData.targetGamutXy[1].y = 0.0;
                uData.targetGamutXy[2].x = 0.0;
                uData.targetGamutXy[2].y = 0.0;
            }

            // The EOTF enum is cast straight to its number with no mapping, unlike the gamut.
            uData.targetEotf = (int)target.EOTF;
            //For sRGB and gamma, Auto gen ICC file
            if (target.EOTF == EOTF.sRGB || target.EOTF == EOTF.Gamma)
            {
                uData.isGenIcc = 1;
            }
            else
            {
                uData.isGenIcc = 0;
            }


            uData.targetGammaVal = target.Gamma;

            switch (target.WhitePointType)
            {
                case WhitePointTargetType.StanardValue:
                    {
                        // A null entry for the chosen standard falls back to the D65 white point.
                        var whitePoint = WhitePointStandard.WhitePointStandardDict[target.WhiteStandard];
                        if (whitePoint == null)
                        {
                            whitePoint = WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.D65];
                        }

                        uData.targetWhiteType = (int)WhiteType.WHITE_TYPE_XY;
                        uData.targetWhite = new double[2];
                        uData.targetWhite[0] = whitePoint.ColorCoordinate.X;
                        uData.targetWhite[1] = whitePoint.ColorCoordinate.Y;
                    }
                    break;
                case WhitePointTargetType.ColorCoordinate:
                    {
                        uData.targetWhiteType = (int)WhiteType.WHITE_TYPE_XY;
                        uData.targetWhite = new double[2];
                        uData.targetWhite[0] = target.CustomizedColorTarget.X;
                        uData.targetWhite[1] = target.CustomizedColorTarget.Y;
                    }
                    break;

                // CCT targets send the temperature in targetCct and leave the xy pair at zero,
                // while still allocating the 2 entries the layout needs.
                case WhitePointTargetType.ColorTemperature:
                    {
                        uData.targetWhiteType = (int)WhiteType.WHITE_TYPE_CCT;
                        uData.targetCct = target.ColorTemperature;
                        uData.targetWhite = new double[2];
                        //For Brightness lock after Re-calibration
                        uData.targetWhite[0] = 0.0;
                        uData.targetWhite[1] = 0.0;
                    }
                    break;
            }

            // A limited maximum leaves targetBrightVal at 0; otherwise the target's nits value is
            // sent with type 1. The minimum is handled the same way below.
            if (target.MaxBrightnessType == ZenviVel.CalibrationTarget.BrightnessType.Limited)
            {
                uData.targetBrightType = (int)BrightnessType.BRIGHTNESS_LIMITED;
            }
            else
            {
                uData.targetBrightType = (int)BrightnessType.BRIGHTNESS_NITS;
                uData.targetBrightVal = target.Brightness;
            }

            if (target.MinBrightnessType == ZenviVel.CalibrationTarget.BrightnessType.Limited)
            {
                uData.targetMinBrightType = (int)BrightnessType.BRIGHTNESS_LIMITED;
            }
            else
            {
                uData.targetMinBrightType = (int)BrightnessType.BRIGHTNESS_NITS;
                uData.targetBrightMinVal = target.MinBrightness;
            }

            return uData;
        }
        /// <summary>
        /// Builds the ICC target for software calibration, writing into SoftwareCalTempPath as
        /// iccProfile. The white point logic is the same as in GenerateUserModeData, but brightness
        /// uses KEEP (2) for a fixed maximum and nits for every other type, limited included.
        /// </summary>
        private static HITProArtIccData GenerateIccData(UserModeTarget target)
        {
            HITProArtIccData iccData;
            iccData = new HITProArtIccData();

            iccData.outIccPath = FileHelper.SoftwareCalTempPath;
            iccData.outIccNameNoExt = "iccProfile";
            iccData.targetEotf = (int)target.EOTF;
            iccData.targetGammaVal = target.Gamma;

            switch (target.WhitePointType)
            {
                case WhitePointTargetType.StanardValue:
                    {
                        var whitePoint = WhitePointStandard.WhitePointStandardDict[target.WhiteStandard];
                        if (whitePoint == null)
                        {
                            whitePoint = WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.D65];
                        }

                        iccData.targetWhiteType = (int)WhiteType.WHITE_TYPE_XY;
                        iccData.targetWhite = new double[2];
                        iccData.targetWhite[0] = whitePoint.ColorCoordinate.X;
                        iccData.targetWhite[1] = whitePoint.ColorCoordinate.Y;
                    }
                    break;
                case WhitePointTargetType.ColorCoordinate:
                    {
                        iccData.targetWhiteType = (int)WhiteType.WHITE_TYPE_XY;
                        iccData.targetWhite = new double[2];
                        iccData.targetWhite[0] = target.CustomizedColorTarget.X;
                        iccData.targetWhite[1] = target.CustomizedColorTarget.Y;
                    }
                    break;

                case WhitePointTargetType.ColorTemperature:
                    {
                        iccData.targetWhiteType = (int)WhiteType.WHITE_TYPE_CCT;
                        iccData.targetCct = target.ColorTemperature;
                        iccData.targetWhite = new double[2];
                        //For Brightness lock after Re-calibration
                        iccData.targetWhite[0] = 0.0;
                        iccData.targetWhite[1] = 0.0;
                    }
                    break;
            }

            //For SW Cali Report is no need to set brightness
            if (target.MaxBrightnessType == ZenviVel.CalibrationTarget.BrightnessType.Fixed)
            {
                iccData.targetBrightType = (int)BrightnessType.BRIGHTNESS_KEEP;
            }
            else
            {
                iccData.targetBrightType = (int)BrightnessType.BRIGHTNESS_NITS;
                iccData.targetBrightVal = target.Brightness;
            }

            return iccData;
        }

        /// <summary>
        /// Builds uniformity settings: grid edge 3 or 5 from the target (0 for any other value),
        /// brightness limited or in nits, and output to UniformityPath as ucData with report
        /// ucReport.txt.
        /// </summary>
        private HITProArtUcData GenerateUcData(UserModeTarget target)
        {
            HITProArtUcData ucData;
            ucData = new HITProArtUcData();
            ucData.mode = target.Mode;
            switch(target.UniformityTarget)
            {
                case UniformityConfig.Uniformity_3x3:
                    ucData.size = 3;
                    break;
                case UniformityConfig.Uniformity_5x5:
                    ucData.size = 5;
                    break;
            }
            
            if (target.MaxBrightnessType == ZenviVel.CalibrationTarget.BrightnessType.Limited)
            {
                ucData.targetBrightType = (int)BrightnessType.BRIGHTNESS_LIMITED;
            }
            else
            {
                ucData.targetBrightType = (int)BrightnessType.BRIGHTNESS_NITS;
                ucData.targetBrightVal = target.Brightness;
            }

            ucData.isGenReport = 1;
            ucData.outputPath = FileHelper.UniformityPath;
            ucData.caliDataName = "ucData";
            ucData.reportName = "ucReport.txt";

            return ucData;
        }

        /// <summary>
        /// Checks each immediate sub-folder of baseDir for the calibration report and returns the
        /// first path found, or null. Deeper folders are not searched, and the order follows
        /// Directory.GetDirectories.
        /// </summary>
        private static string FindPresetModeReportPath(string baseDir)
        {
            var subDir = Directory.GetDirectories(baseDir);

            foreach(var dir in subDir)
            { 
                //Get Preset Mode Name,its folder name
                var reportPath = dir + "\\" + FileHelper.HITCalibrationReport;

                if (File.Exists(reportPath))
                    return reportPath;
            }

            return null;
        }

        /// <summary>
        /// These dummy callbacks ignore their arguments and report success; they make up
        /// DummyInterface for native calls that need no pattern window.
        /// </summary>
        private static int DummySetPatternBackground(IntPtr instance, int R, int G, int B) { return (int)HITApiResult.Success; }
        private static int DummySetPatternPosition(IntPtr instance, int left, int top, int width, int height) { return (int)HITApiResult.Success; }
        private static int DummyShowColorPattern(IntPtr instance, int R, int G, int B) { return (int)HITApiResult.Success; }
        private static int DummyShowInstrumentAlignFrame(IntPtr instance, int centerX, int centerY) { return (int)HITApiResult.Success; }
        private static int DummyShowMessage(IntPtr instance, int messageIndex) { return (int)HITApiResult.Success; }

        private static int DummyClosePattern(IntPtr instance) { return (int)HITApiResult.Success; }

        /// <summary>
        /// A static field keeps these callback delegates reachable for the life of the process
        /// while native code holds them. It is passed by reference, so a native write to it would
        /// change the shared instance.
        /// </summary>
        private static ZenviVelInterface DummyInterface = new ZenviVelInterface
        {
            instance = IntPtr.Zero,
            ShowInstrumentAlignFrame = DummyShowInstrumentAlignFrame,
            ShowMessage = DummyShowMessage,
            ClosePattern = DummyClosePattern,
            SetPatternBackgroud = DummySetPatternBackground,
            SetPatternPosition = DummySetPatternPosition,
            ShowColorPattern = DummyShowColorPattern,
        };

        /// <summary>
        /// Same query as GetCorrelationSupport without logging; the ref arguments are written only
        /// on success.
        /// </summary>
        public  bool GetCorrelationSupportStatus(ref bool isSupportCorrelation, ref bool isSupportUc)
        {
            int supportCorrelation = 0;
            int supportUc = 0;
            LastError = GetSensorCorrInfor(ref supportCorrelation, ref supportUc);
            if (LastError == 0)
            {
                isSupportCorrelation = supportCorrelation == 1;
                isSupportUc = supportUc == 1;
            }
            return LastError == 0;
        }

        /// <summary>
        /// Starts a uniformity run (input status INIT). It returns the 1-based point where the
        /// sensor should be placed next, 0 if the run already finished, or -1 on error. The result
        /// is instPos[1] * size + instPos[0] + 1: for a 3x3 grid, instPos {1, 2} gives 2 * 3 + 1 +
        /// 1 = 8, so points range from 1 to size * size.
        /// </summary>
        public int InitialUnifomrityEnviroment(UserModeTarget target, ZenviVelInterface apiInterface)
        {
            HITProArtUcData ucData = GenerateUcData(target);
            int uniformityStatus = 0;
            int[] instPos = new int[2];

            //Screen Info
            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return -1;
            }
            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };
            LastError = UniformityStartCali((int)UniformityInputStatus.UC_IN_STATUS_INIT, ref ucData, ref apiInterface, scrInfo, ref uniformityStatus, instPos);
            if (LastError == 0)
            {
                if ((int)UniformityOutputStatus.UC_OUT_STATUS_SET_INST_POSITION == uniformityStatus)
                {
                    //total measured point = (size * size)
                    return instPos[1] * ucData.size + instPos[0] + 1;
                }
                else if (uniformityStatus == (int)UniformityOutputStatus.UC_OUT_STATUS_SUCCESS)
                {
                    //measure uniformity end
                    return 0;
                }
                else
                {
                    // return error.
                    return -1;
                }
            }
            else
            {
                // return error.
                return -1;
            }
        }

        /// <summary>
        /// Continues a uniformity run after the sensor is placed (input status
        /// INST_POSITION_READY); call it after InitialUnifomrityEnviroment until it returns 0. A
        /// positive result is the next 1-based point by the same formula: on a 5x5 grid instPos {4,
        /// 4} gives 4 * 5 + 4 + 1 = 25, the last point.
        /// </summary>
        public int MeasureUniformity(UserModeTarget target, ZenviVelInterface apiInterface)
        {
            HITProArtUcData ucData = GenerateUcData(target);
            int uniformityStatus = 0;
            int[] instPos = new int[2];

            //Screen Info
            var currentScreenSetting = CurrentDisplay.GetCurrentSetting();
            if (currentScreenSetting == null)
            {
                string errorMsg = $"Can't get current setting of display[{CurrentDisplay.ModelName}-{CurrentDisplay.SerialNumber}]";
                Logger?.LogError(errorMsg);
                LastError = -1;
                return -1;
            }
            HITProArtScreenInfo scrInfo = new HITProArtScreenInfo
            {
                resH = currentScreenSetting.Height,
                resW = currentScreenSetting.Width,
                scrRefreshRateHz = currentScreenSetting.DisplayFrequency,
                monitorIndx = _currentDisplayIndex
            };
            LastError = UniformityStartCali((int)UniformityInputStatus.UC_IN_STATUS_INST_POSITION_READY, ref ucData, ref apiInterface, scrInfo, ref uniformityStatus, instPos);
            if (LastError == 0)
            {
                if (uniformityStatus == (int)UniformityOutputStatus.UC_OUT_STATUS_SUCCESS )
                {
                    //measure uniformity end
                    return 0;
                }
                else if ((int)UniformityOutputStatus.UC_OUT_STATUS_SET_INST_POSITION == uniformityStatus)
                {
                    //total measured point = (size * size)
                    return instPos[1] * ucData.size + instPos[0] + 1;
                }
                else
                {
                    // return error.
                    return -1;
                }
            }
            else
            {
                // return error.
                return -1;
            }
        }

        /// <summary>
        /// Deletes the oldest files whose full path contains containFileName so that maxLogFiles -
        /// 1 remain. "Oldest" means sorting first by name, so this relies on names that sort in
        /// time order. With 25 matches and a limit of 20 it deletes 25 - 19 = 6 files. Failed
        /// deletes are logged, yet still counted in the reported total.
        /// </summary>
        private void LogRollingControl(string containFileName, int maxLogFiles)
        {
            string[] logPaths = System.IO.Directory.GetFiles(ZenviVel.Utilities.FileHelper.CoreLogPath);
            List<string> logFilePath = logPaths.Where(x => x.Contains(containFileName)).ToList();
            logFilePath.Sort();

            if (logFilePath.Count >= maxLogFiles)
            {
                int i = 0;
                for (i = 0; i < logFilePath.Count - (maxLogFiles - 1); i++)
                {
                    try
                    {
                        File.Delete(logFilePath[i]);
                    }
                    catch (Exception e)
                    {
                        Logger?.LogError(e, $"Delete log file failed. {logFilePath[i]}");
                    }
                }

                Logger?.LogInformation($"Log Rolling Control deleted {i} files");
            }
        }

        /// <summary>
        /// Returns the monitor's current OSD mode, or -1 on failure. It is an overload of the
        /// native GetOsdMode(ref int), and C# picks between the two by their parameter lists.
        /// </summary>
        public int GetOsdMode()
        {
            int mode = 0;
            LastError = GetOsdMode(ref mode);
            if(LastError == 0)
            {
                Logger?.LogInformation($"Get current OSD mode : {mode}");
                return mode;
            }
            else
            {
                Logger?.LogError($"Get OSD Mode failed. Error Code: {LastError}");
            }
            return -1;
        }

        /// <summary>
        /// Switches the monitor's OSD mode; the number goes to native code unchanged.
        /// </summary>
        public bool SetOsdMode(int mode)
        {
            LastError = SwitchOsdMode(mode);
            if( LastError == 0)
            {
                Logger?.LogInformation($"Set current OSD mode to {mode}");
                return true;
            }
            else
            {
                Logger?.LogError($"Set OSD Mode failed. Error Code: {LastError}");
            }
            return false;
        }

        /// <summary>
        /// Reads how many user modes exist, whether they can be renamed, and the maximum name
        /// length, and returns null on failure. The initial values 1, 0 and 12 are overwritten when
        /// the call succeeds.
        /// </summary>
        public UserModeInfo GetUserModeInfor()
        {
            int num = 1, isSupportRename = 0, maxRenameLength = 12;

            LastError = GetUserModeInfor(ref num, ref isSupportRename, ref maxRenameLength);
            if(LastError == 0)
            {
                UserModeInfo info = new UserModeInfo(num, isSupportRename == 1, maxRenameLength);

                Logger?.LogInformation($"Get User Mode Info:\n" + JsonConvert.SerializeObject(info, Formatting.Indented));
                return info;
            }
            else
            {
                Logger?.LogError($"Get User Mode Info failed");
            }

            return null;
        }
        /// <summary>
        /// Renames a user mode, passing the string and its character count; mode goes to native
        /// code unmapped, unlike in GetCurrentUserModeName.
        /// </summary>
        public  bool RenameUserMode(int mode, string newName)
        {
            LastError = RenameUserMode(mode, newName, newName.Length);

            if(LastError == 0)
            {
                Logger?.LogInformation($"Rename User Mode {mode} to {newName}");

                return true;
            }
            else
            {
                Logger?.LogError($"Rename User Mode {mode} failed. Error Code: {LastError}");
            }

            return false;
        }
        /// <summary>
        /// mode here is a zero-based slot translated through _userModeIndexMap (2 becomes 20). The
        /// buffer capacity and the length passed to native code are both maxLength. On failure it
        /// returns an empty string.
        /// </summary>
        public string GetCurrentUserModeName(int mode, int maxLength)
        {
            StringBuilder newName = new StringBuilder(maxLength);
            LastError = GetCurrentUserModeName(_userModeIndexMap[mode], newName, maxLength);

            if (LastError == 0)
            {
                Logger?.LogInformation($"Get User Mode {mode} name: Index:{_userModeIndexMap[mode]}, {newName.ToString()}");
                return newName.ToString();
            }
            else
            {
                Logger?.LogError($"Get User Mode {mode} name failed. Index:{_userModeIndexMap[mode]}, Error Code: {LastError}");
            }

            return string.Empty;
        }
        /// <summary>
        /// Restores a user mode's default name; like RenameUserMode it sends mode unmapped.
        /// </summary>
        public bool ResetUserModeRename(int mode)
        {
            LastError = ResetUserModeName(mode);

            if (LastError == 0)
            {
                Logger?.LogInformation($"Reset User Mode {mode} name");
                return true;
            }
            else
            {
                Logger?.LogError($"Reset User Mode {mode} name failed. Error Code: {LastError}");
            }

            return false;
        }

        /// <summary>
        /// Checks custom primaries against the native limits without any connection. It fills a
        /// 4-entry array, presumably one entry each for red, green, blue and white, and throws
        /// InvalidOperationException when the native call itself fails. Being static, it leaves
        /// LastError untouched.
        /// </summary>
        public static int[] CheckPrimaryXy(UserModeTarget target)
        {
            var uData = GenerateUserModeData(target);
            int[] errorRgbw = new int[4];
            var result = CheckCustomPrimaryXy(ref uData, errorRgbw);
            if ( result != 0)
            {
                throw new InvalidOperationException($"CheckCustomPrimaryXy failed: {result}");
            }

            return errorRgbw;
        }

        /// <summary>
        /// Empties SelfKReportTempPath and has the native side generate reports there; it returns
        /// the native code (0 on success) and logs how many reports were written.
        /// </summary>
        public int ImportSelfKReport()
        {
            int total = 0;

            FileHelper.CleanTempDir(FileHelper.SelfKReportTempPath,true,Logger);
            LastError = GenerateSelfKReport(FileHelper.SelfKReportTempPath, FileHelper.HITCalibrationData, ref total);

            if(LastError != 0)
            {
                Logger?.LogError("Generate Self K Report Failed. {ErrorCode}",LastError);
            }
            else
            {
                Logger?.LogInformation("Generate Self K Report success. Report Count: {Count}",total);

            }

            return LastError;
        }

        /// <summary>
        /// Finds CurrentDisplay among the enumerated monitors by exact serial and model name match
        /// and returns its position, or -1 with LastError -1 when there are no monitors or none
        /// match. It runs only in the constructor.
        /// </summary>
        private int GetMonitorIndex()
        {
            int monitorIndex = -1;
            uint monitors = EnumMonitorsCount();

            if (monitors == 0)
            {
                Logger?.LogWarning($"Enum software calibration monitor is empty!");
                LastError = -1;
                return -1;
            }

            // The array is sized from the count call so that EnumMonitorsData can fill one entry
            // per monitor.
            CMonitorData[] monitorData = new CMonitorData[monitors];
            uint result = EnumMonitorsData(monitorData);
            
            for (int i = 0; i < monitors; i++)
            {
                // Both the serial and the model must match; the first matching position wins.
                if (CurrentDisplay.SerialNumber.Equals(monitorData[i].SerialNumber) &&
                    CurrentDisplay.ModelName.Equals(monitorData[i].Name))
                {
                    monitorIndex = i;
                    break;
                }
            }

            if (monitorIndex == -1)
            {
                Logger?.LogError("Can not find display in enum list");
                LastError = -1;
            }

            return monitorIndex;   
        }
    }
}
