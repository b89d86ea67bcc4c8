using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CodeMASTER2_Upgrade
{
    /// <summary>
    /// All settings are static and persist to Program.SettingFilePath as one "Key=Value" line each.
    /// Setters raise _modified only when the value really changes. Save writes only while that flag
    /// is set.
    /// </summary>
    public class Setting
    {
        //======================================================
        // Reset method
        //======================================================
        public static void Reset()
        {
            // These defaults repeat the field initializers below. Change both together, or Reset
            // and a first start with no file will disagree.
            _CutStandardKeyShoulderAutoSense = 0;
            _CutStandardKeyTipAutoSense = 0;
            _CutLaserKeyShoulderAutoSense = 1;
            _CutLaserKeyTipAutoSense = 1;
            _CutDimpleKeyTipAutoSense = 3;
            _DecodeStandardKeyShoulderAutoSense = 0;
            _DecodeStandardKeyTipAutoSense = 0;
            _DecodeLaserKeyShoulderAutoSense = 1;
            _DecodeLaserKeyTipAutoSense = 1;
            _DecodeDimpleKeyTipAutoSense = 3;
            _LanguageFilePath = "";
            _ZPitch = 1; // 0.08 mm
            _CutSpeed = 3;
            _AvaCutSpeed = 3;
            _DimpleCutSpeed = 3;
            _TibbeCutSpeed = 3;
            _CopyCutSpeed = 3;
            _DimpleCutterDiameter = 0.6; // mm
            _RoundOffDecoding = true;
            _SearchTarget = 0;

            // _MaxCutHistory is never written to or read from the file, so only this line and its
            // initializer set it.
            _MaxCutHistory = 50;

            // Save writes no line for a null list, so after Reset the file has no CutHistory,
            // Favorite or Skip lines.
            _CutHistory = null;
            _Favorite = null;

            _COMPort = "";
            _SkipAutomobileList = null;
            _SkipMotorcycleList = null;
            _SkipStandardList = null;
            _SkipDimpleList = null;
            _SkipTubularList = null;
            _SkipKeyBlankMfgList = null;

            _TraceResolution = 2;

            // Forcing the flag makes Save rewrite the file even when every value already equals
            // its default.
            _modified = true;
            Save();
        }

        //======================================================
        // Load method
        //======================================================
        public static void Load()
        {
            // With no file, every setting keeps its current value, and nothing is created here.
            if (!System.IO.File.Exists(Program.SettingFilePath))
            {
                return;
            }

            // Keys absent from the file are not reset, so they keep whatever value they had before
            // Load.
            System.IO.TextReader r = new System.IO.StreamReader(Program.SettingFilePath);
            while (true)
            {
                string buff = r.ReadLine();
                if (null == buff)
                {
                    break;
                }
                // A line with no '=' or with more than one is skipped, so no saved value can
                // contain '='. Keys the switch does not know are ignored.
                string[] subs = buff.Split(new char[]{'='});
                if (subs.Length != 2)
                {
                    continue;
                }
                switch (subs[0])
                {
                    case "CutStandardKeyShoulderAutoSense":
                        // A value that does not parse leaves the setting unchanged, because the
                        // exception is swallowed.
                        try { CutStandardKeyShoulderAutoSense = Convert.ToInt32 (subs[1] ); } catch { }
                        break;
                    case "CutStandardKeyTipAutoSense":
                        try { CutStandardKeyTipAutoSense = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "CutLaserKeyShoulderAutoSense":
                        try { CutLaserKeyShoulderAutoSense = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "CutLaserKeyTipAutoSense":
                        try { CutLaserKeyTipAutoSense = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "CutDimpleKeyTipAutoSense":
                        try { CutDimpleKeyTipAutoSense = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "DecodeStandardKeyShoulderAutoSense":
                        try { DecodeStandardKeyShoulderAutoSense = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "DecodeStandardKeyTipAutoSense":
                        try { DecodeStandardKeyTipAutoSense = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "DecodeLaserKeyShoulderAutoSense":
                        try { DecodeLaserKeyShoulderAutoSense = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "DecodeLaserKeyTipAutoSense":
                        try { DecodeLaserKeyTipAutoSense = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "DecodeDimpleKeyTipAutoSense":
                        try { DecodeDimpleKeyTipAutoSense = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "LanguageFilePath":
                        try { LanguageFilePath = subs[1]; } catch { }
                        break;
                    case "ZPitch":
                        try { ZPitch = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "CutSpeed":
                        try { CutSpeed = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "AvaCutSpeed":
                        try { AvaCutSpeed = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "DimpleCutSpeed":
                        try { DimpleCutSpeed = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "TibbeCutSpeed":
                        try { TibbeCutSpeed = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "CopyCutSpeed":
                        try { CopyCutSpeed = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "DimpleCutterDiameter":
                        try { DimpleCutterDiameter = Convert.ToDouble (subs[1] ); } catch { }
                        break;
                    case "RoundOffDecoding":
                        // Convert.ToBoolean accepts "True" or "False" in any case, which is the
                        // form Save writes.
                        try { _RoundOffDecoding = Convert.ToBoolean (subs[1] ); } catch { }
                        break;
                    case "SearchTarget":
                        try { _SearchTarget = Convert.ToInt32(subs[1]); } catch { }
                        break;
                    case "CutHistory":
                        try
                        {
                            string WorkBuff = subs[1];
                            // Save ends every item with '%', so the trailing one is trimmed before
                            // splitting. Example: "a%b%" gives {"a", "b"}. An empty value gives
                            // {""}, which is one empty item, not an empty array.
                            WorkBuff = WorkBuff.TrimEnd('%');
                            _CutHistory = WorkBuff.Split('%');
                        }
                        catch { }
                        break;
                    case "Favorite":
                        try
                        {
                            string WorkBuff = subs[1];
                            WorkBuff = WorkBuff.TrimEnd('%');
                            _Favorite = WorkBuff.Split('%');
                        }
                        catch { }
                        break;
                    case "COMPort":
                        try { _COMPort = subs[1]; } catch { }
                        break;
                    case "SkipAutomobileList":
                        try
                        {
                            string WorkBuff = subs[1];
                            WorkBuff = WorkBuff.TrimEnd('%');
                            _SkipAutomobileList = WorkBuff.Split('%');
                        }
                        catch { }
                        break;
                    case "SkipMotorcycleList":
                        try
                        {
                            string WorkBuff = subs[1];
                            WorkBuff = WorkBuff.TrimEnd('%');
                            _SkipMotorcycleList = WorkBuff.Split('%');
                        }
                        catch { }
                        break;
                    case "SkipStandardList":
                        try
                        {
                            string WorkBuff = subs[1];
                            WorkBuff = WorkBuff.TrimEnd('%');
                            _SkipStandardList = WorkBuff.Split('%');
                        }
                        catch { }
                        break;
                    case "SkipDimpleList":
                        try
                        {
                            string WorkBuff = subs[1];
                            WorkBuff = WorkBuff.TrimEnd('%');
                            _SkipDimpleList = WorkBuff.Split('%');
                        }
                        catch { }
                        break;
                    case "SkipTubularList":
                        try
                        {
                            string WorkBuff = subs[1];
                            WorkBuff = WorkBuff.TrimEnd('%');
                            _SkipTubularList = WorkBuff.Split('%');
                        }
                        catch { }
                        break;
                    case "SkipKeyBlankMfgList":
                        try
                        {
                            string WorkBuff = subs[1];
                            WorkBuff = WorkBuff.TrimEnd('%');
                            _SkipKeyBlankMfgList = WorkBuff.Split('%');
                        }
                        catch { }
                        break;
                    case "TraceResolution":
                        try { _TraceResolution = Convert.ToInt32(subs[1]); } catch { }
                        break;

                }
            }
            r.Close();
            // Load assigns some values through setters that raise the flag. Clearing it here keeps
            // a plain Load from making the next Save rewrite the file.
            Modified = false;
        }

        //======================================================
        // Save method
        //======================================================
        public static void Save()
        {
            // The file is created even when nothing changed, so after the first Save it exists for
            // Load.
            if (!System.IO.File.Exists(Program.SettingFilePath))
            {
                System.IO.FileStream fs = System.IO.File.Create(Program.SettingFilePath);
                fs.Close();
            }

            if (!Modified)
            {
                return;
            }

            // StreamWriter replaces the whole file, so any setting not written here is lost from
            // the file.
            System.IO.TextWriter w = new System.IO.StreamWriter(Program.SettingFilePath);
            w.Write("CutStandardKeyShoulderAutoSense=" + CutStandardKeyShoulderAutoSense.ToString()); w.WriteLine();
            w.Write("CutStandardKeyTipAutoSense=" +  CutStandardKeyTipAutoSense.ToString()); w.WriteLine();
            w.Write("CutLaserKeyShoulderAutoSense=" + CutLaserKeyShoulderAutoSense.ToString()); w.WriteLine();
            w.Write("CutLaserKeyTipAutoSense=" +  CutLaserKeyTipAutoSense.ToString()); w.WriteLine();
            w.Write("CutDimpleKeyTipAutoSense=" +  CutDimpleKeyTipAutoSense.ToString()); w.WriteLine();
            w.Write("DecodeStandardKeyShoulderAutoSense=" +  DecodeStandardKeyShoulderAutoSense.ToString()); w.WriteLine();
            w.Write("DecodeStandardKeyTipAutoSense=" +  DecodeStandardKeyTipAutoSense.ToString()); w.WriteLine();
            w.Write("DecodeLaserKeyShoulderAutoSense=" +  DecodeLaserKeyShoulderAutoSense.ToString()); w.WriteLine();
            w.Write("DecodeLaserKeyTipAutoSense=" +  DecodeLaserKeyTipAutoSense.ToString()); w.WriteLine();
            w.Write("DecodeDimpleKeyTipAutoSense=" +  DecodeDimpleKeyTipAutoSense.ToString()); w.WriteLine();
            w.Write("LanguageFilePath=" + LanguageFilePath); w.WriteLine();
            w.Write("ZPitch=" +  ZPitch.ToString()); w.WriteLine();
            w.Write("CutSpeed=" +  CutSpeed.ToString()); w.WriteLine();
            w.Write("AvaCutSpeed=" +  AvaCutSpeed.ToString()); w.WriteLine();
            w.Write("DimpleCutSpeed=" +  DimpleCutSpeed.ToString()); w.WriteLine();
            w.Write("TibbeCutSpeed=" +  TibbeCutSpeed.ToString()); w.WriteLine();
            w.Write("CopyCutSpeed=" +  CopyCutSpeed.ToString()); w.WriteLine();
            w.Write("DimpleCutterDiameter=" + DimpleCutterDiameter.ToString()); w.WriteLine();
            w.Write("RoundOffDecoding=" + RoundOffDecoding.ToString()); w.WriteLine();
            w.Write("SearchTarget=" + _SearchTarget.ToString());w.WriteLine();
            // Empty items are left out, and every kept item is followed by '%'. Example: {"a", "",
            // "b"} is written as "a%b%". An item holding '%' or '=' will not read back as written.
            if (_CutHistory != null)
            {
                w.Write("CutHistory=");
                foreach (string s in _CutHistory)
                {
                    if (s != "") { w.Write(s + "%"); }
                }
                w.WriteLine();
            }
            if (_Favorite != null)
            {
                w.Write("Favorite=");
                foreach (string s in _Favorite)
                {
                    if (s != "") { w.Write(s + "%"); }
                }
                w.WriteLine();
            }
            // Written even when empty, and an empty value reads back as "".
            w.Write("COMPort=" + _COMPort); w.WriteLine();
            if (_SkipAutomobileList != null)
            {
                w.Write("SkipAutomobileList=");
                foreach (string s in _SkipAutomobileList)
                {
                    if (s != "") { w.Write(s + "%"); }
                }
                w.WriteLine();
            }
            if (_SkipMotorcycleList != null)
            {
                w.Write("SkipMotorcycleList=");
                foreach (string s in _SkipMotorcycleList)
                {
                    if (s != "") { w.Write(s + "%"); }
                }
                w.WriteLine();
            }
            if (_SkipStandardList != null)
            {
                w.Write("SkipStandardList=");
                foreach (string s in _SkipStandardList)
                {
                    if (s != "") { w.Write(s + "%"); }
                }
                w.WriteLine();
            }
            if (_SkipDimpleList != null)
            {
                w.Write("SkipDimpleList=");
                foreach (string s in _SkipDimpleList)
                {
                    if (s != "") { w.Write(s + "%"); }
                }
                w.WriteLine();
            }
            if (_SkipTubularList != null)
            {
                w.Write("SkipTubularList=");
                foreach (string s in _SkipTubularList)
                {
                    if (s != "") { w.Write(s + "%"); }
                }
                w.WriteLine();
            }
            if (_SkipKeyBlankMfgList != null)
            {
                w.Write("SkipKeyBlankMfgList=");
                foreach (string s in _SkipKeyBlankMfgList)
                {
                    if (s != "") { w.Write(s + "%"); }
                }
                w.WriteLine();
            }
            w.Write("TraceResolution=" + _TraceResolution.ToString()); w.WriteLine();


            w.Flush();
            w.Close();
            Modified = false;
        }

        //======================================================
        // Properties
        //======================================================
        public static bool Modified
        {
            set
            {
                _modified = value;
            }
            get
            {
                return _modified;
            }
        }

        /// <summary>
        /// Assigning the current value leaves the flag alone, so Save stays a no-op.
        /// </summary>
        public static int CutStandardKeyShoulderAutoSense
        {
            set
            {
                if (_CutStandardKeyShoulderAutoSense != value){ _modified = true; }
                _CutStandardKeyShoulderAutoSense = value;
            }
            get
            {
                return _CutStandardKeyShoulderAutoSense;
            }
        }
        public static int CutStandardKeyTipAutoSense
        {
            set
            {
                if (_CutStandardKeyTipAutoSense != value){ _modified = true; }
                _CutStandardKeyTipAutoSense = value;
            }
            get
            {
                return _CutStandardKeyTipAutoSense;
            }
        }
        public static int CutLaserKeyShoulderAutoSense
        {
            set
            {
                if (_CutLaserKeyShoulderAutoSense != value){ _modified = true; }
                _CutLaserKeyShoulderAutoSense = value;
            }
            get
            {
                return _CutLaserKeyShoulderAutoSense;
            }
        }
        public static int CutLaserKeyTipAutoSense
        {
            set
            {
                if (_CutLaserKeyTipAutoSense != value){ _modified = true; }
                _CutLaserKeyTipAutoSense = value;
            }
            get
            {
                return _CutLaserKeyTipAutoSense;
            }
        }
        public static int CutDimpleKeyTipAutoSense
        {
            set
            {
                if (_CutDimpleKeyTipAutoSense != value){ _modified = true; }
                _CutDimpleKeyTipAutoSense = value;
            }
            get
            {
                return _CutDimpleKeyTipAutoSense;
            }
        }

        public static int DecodeStandardKeyShoulderAutoSense
        {
            set
            {
                if (_DecodeStandardKeyShoulderAutoSense != value){ _modified = true; }
                _DecodeStandardKeyShoulderAutoSense = value;
            }
            get
            {
                return _DecodeStandardKeyShoulderAutoSense;
            }
        }
        public static int DecodeStandardKeyTipAutoSense
        {
            set
            {
                if (_DecodeStandardKeyTipAutoSense != value){ _modified = true; }
                _DecodeStandardKeyTipAutoSense = value;
            }
            get
            {
                return _DecodeStandardKeyTipAutoSense;
            }
        }
        public static int DecodeLaserKeyShoulderAutoSense
        {
            set
            {
                if (_DecodeLaserKeyShoulderAutoSense != value){ _modified = true; }
                _DecodeLaserKeyShoulderAutoSense = value;
            }
            get
            {
                return _DecodeLaserKeyShoulderAutoSense;
            }
        }
        public static int DecodeLaserKeyTipAutoSense
        {
            set
            {
                if (_DecodeLaserKeyTipAutoSense != value){ _modified = true; }
                _DecodeLaserKeyTipAutoSense = value;
            }
            get
            {
                return _DecodeLaserKeyTipAutoSense;
            }
        }
        public static int DecodeDimpleKeyTipAutoSense
        {
            set
            {
                if (_DecodeDimpleKeyTipAutoSense != value){ _modified = true; }
                _DecodeDimpleKeyTipAutoSense = value;
            }
            get
            {
                return _DecodeDimpleKeyTipAutoSense;
            }
        }

        public static string LanguageFilePath
        {
            set
            {
                if (_LanguageFilePath != value) { _modified = true; }
                _LanguageFilePath = value;
            }
            get
            {
                return _LanguageFilePath;
            }
        }

        public static int ZPitch
        {
            set
            {
                if (_ZPitch != value){ _modified = true; }
                _ZPitch = value;
            }
            get
            {
                return _ZPitch;
            }
        }
        public static int CutSpeed
        {
            set
            {
                if (_CutSpeed != value){ _modified = true; }
                _CutSpeed = value;
            }
            get
            {
                return _CutSpeed;
            }
        }
        public static int AvaCutSpeed
        {
            set
            {
                if (_AvaCutSpeed != value){ _modified = true; }
                _AvaCutSpeed = value;
            }
            get
            {
                return _AvaCutSpeed;
            }
        }
        public static int DimpleCutSpeed
        {
            set
            {
                if (_DimpleCutSpeed != value){ _modified = true; }
                _DimpleCutSpeed = value;
            }
            get
            {
                return _DimpleCutSpeed;
            }
        }
        public static int TibbeCutSpeed
        {
            set
            {
                if (_TibbeCutSpeed != value){ _modified = true; }
                _TibbeCutSpeed = value;
            }
            get
            {
                return _TibbeCutSpeed;
            }
        }
        public static int CopyCutSpeed
        {
            set
            {
                if (_CopyCutSpeed != value){ _modified = true; }
                _CopyCutSpeed = value;
            }
            get
            {
                return _CopyCutSpeed;
            }
        }

        public static double DimpleCutterDiameter
        {
            set
            {
                if (_DimpleCutterDiameter != value){ _modified = true; }
                _DimpleCutterDiameter = value;
            }
            get
            {
                return _DimpleCutterDiameter;
            }
        }

        public static bool RoundOffDecoding
        {
            set
            {
                if (_RoundOffDecoding != value) { _modified = true; }
                _RoundOffDecoding = value;
            }
            get
            {
                return _RoundOffDecoding;
            }
        }

        public static int SearchTarget
        {
            set
            {
                if (_SearchTarget != value) { _modified = true; }
                _SearchTarget = value;
            }
            get
            {
                return _SearchTarget;
            }
        }

        public static string[] CutHistory
        {
            set
            {
                // Arrays compare by reference. Changing items of the current array and assigning
                // the same array back does not raise the flag.
                if (_CutHistory != value) { _modified = true; }
                _CutHistory = value;
            }
            get
            {
                return _CutHistory;
            }
        }
        /// <summary>
        /// The latest entry is the last array item. On a null or empty history, one entry is
        /// created first so the index write below always has a slot.
        /// </summary>
        public static string CutHistoryTheLatest
        {
            set
            {
                if (_CutHistory == null)
                {
                    CutHistoryAddNew(0, "", "", false);
                }
                else if(_CutHistory.Length == 0)
                {
                    CutHistoryAddNew(0, "", "", false);
                }

                _CutHistory[_CutHistory.Length - 1] = value;
                _modified = true;
            }
            get
            {
                if (_CutHistory == null)
                {
                    return "";
                }
                else if (_CutHistory.Length == 0)
                {
                    return "";
                }
                else
                {
                    return _CutHistory[_CutHistory.Length - 1];
                }
            }
        }
        /// <summary>
        /// Entries have the form "ProfileID$Summary$Bitting$IsUserData", e.g. "12$abc$1234$False".
        /// Each field setter rewrites only its own part, and only when the latest entry splits into
        /// exactly four parts. Otherwise it does nothing.
        /// </summary>
        public static int CutHistoryTheLatestProfileID
        {
            set
            {
                // ProfileID + "$" + Summary + "$" + Bitting + "$" + IsUserData

                string WorkBuff = CutHistoryTheLatest;
                string[] strWork = WorkBuff.Split('$');

                if (strWork.Length == 4)
                {
                    CutHistoryTheLatest = value + "$" + strWork[1] + "$" + strWork[2] + "$" + strWork[3];
                    _modified = true;
                }
            }
            get
            {
                // ProfileID + "$" + Summary + "$" + Bitting + "$" + IsUserData

                string WorkBuff = CutHistoryTheLatest;
                string[] strWork = WorkBuff.Split('$');

                if (strWork.Length == 4)
                {
                    // Convert.ToInt32 throws if the first part is not a number. Only a wrong part
                    // count returns 0.
                    return Convert.ToInt32(strWork[0]);
                }
                else
                {
                    return 0;
                }
            }
        }
        public static string CutHistoryTheLatestSummary
        {
            set
            {
                // ProfileID + "$" + Summary + "$" + Bitting + "$" + IsUserData

                string WorkBuff = CutHistoryTheLatest;
                string[] strWork = WorkBuff.Split('$');

                if (strWork.Length == 4)
                {
                    // A '$' inside the new summary makes the entry split into more than four
                    // parts. After that, every field setter does nothing and every getter returns
                    // its default.
                    CutHistoryTheLatest = strWork[0] + "$" + value + "$" + strWork[2] + "$" + strWork[3];
                    _modified = true;
                }
            }
            get
            {
                // ProfileID + "$" + Summary + "$" + Bitting + "$" + IsUserData

                string WorkBuff = CutHistoryTheLatest;
                string[] strWork = WorkBuff.Split('$');

                if (strWork.Length == 4)
                {
                    return strWork[1];
                }
                else
                {
                    return "";
                }
            }
        }
        public static string CutHistoryTheLatestBitting
        {
            set
            {
                // ProfileID + "$" + Summary + "$" + Bitting + "$" + IsUserData

                string WorkBuff = CutHistoryTheLatest;
                string[] strWork = WorkBuff.Split('$');

                if (strWork.Length == 4)
                {
                    CutHistoryTheLatest = strWork[0] + "$" + strWork[1] + "$" + value + "$" + strWork[3];
                    _modified = true;
                }
            }
            get
            {
                // ProfileID + "$" + Summary + "$" + Bitting + "$" + IsUserData

                string WorkBuff = CutHistoryTheLatest;
                string[] strWork = WorkBuff.Split('$');

                if (strWork.Length == 4)
                {
                    return strWork[2];
                }
                else
                {
                    return "";
                }
            }
        }
        public static bool CutHistoryTheLatestIsUserData
        {
            set
            {
                // ProfileID + "$" + Summary + "$" + Bitting + "$" + IsUserData

                string WorkBuff = CutHistoryTheLatest;
                string[] strWork = WorkBuff.Split('$');

                if (strWork.Length == 4)
                {
                    CutHistoryTheLatest = strWork[0] + "$" + strWork[1] + "$" + strWork[2] + "$" + value;
                    _modified = true;
                }
            }
            get
            {
                // ProfileID + "$" + Summary + "$" + Bitting + "$" + IsUserData

                string WorkBuff = CutHistoryTheLatest;
                string[] strWork = WorkBuff.Split('$');

                if (strWork.Length == 4)
                {
                    // Convert.ToBoolean throws unless the fourth part reads as a boolean. The
                    // setter writes it as "True" or "False".
                    return Convert.ToBoolean(strWork[3]);
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Adds a history entry or overwrites the latest one, then keeps the length within
        /// _MaxCutHistory. A call identical to the latest entry changes nothing.
        /// </summary>
        public static void CutHistoryAddNew(int nProfileID, string sSummary, string sBitting, bool bIsUserData)
        {

            // 履歴末尾の要素の有無を確認
            if (_CutHistory == null || _CutHistory.Length == 0)
            {
                // まだ１つも履歴がない場合：配列(nProfileID, Summary, Bitting)を新規作成して格納
                _CutHistory = new string[] { "$$$" };
            }
            else
            {
                // 直前の履歴と同一な場合は、何もしない
                string work = nProfileID + "$" + sSummary + "$" + sBitting + "$" + bIsUserData;
                // The comparison is on the whole formatted string. The bool formats as "True" or
                // "False" here, matching what the field setters write.
                if (work == CutHistoryTheLatest)
                {
                    return;
                }

                // （直前の履歴と同一でない場合：）Bittingのディテントピン個数を確認して、配列(nProfileID, Summary, Bitting)を新規作成して格納するか、直前の配列に上書きする
                int nKeyOutLineRecessCount = 0;
                // A new slot is appended only when the latest bitting is non-empty and has at most
                // two '0' characters. Otherwise the new values overwrite the latest entry.
                // Example: a latest bitting of "10203" (two zeros) is kept, while "10000" (four
                // zeros) or an empty bitting is overwritten.
                string strCorrHistBit = CutHistoryTheLatestBitting;
                for (int i = 0; i < strCorrHistBit.Length; i++)
                {
                    if (strCorrHistBit[i] == '0')
                    {
                        nKeyOutLineRecessCount++;
                    }
                }

                if (strCorrHistBit.Length > 0 && nKeyOutLineRecessCount <= 2)
                {
                    System.Array.Resize(ref _CutHistory, _CutHistory.Length + 1);
                    // "$$$" is four empty parts, so the four field setters below pass their
                    // four-part check.
                    _CutHistory[_CutHistory.Length - 1] = "$$$";
                }
            }


            // Each setter rereads the latest entry before writing its part. A '$' in sSummary
            // therefore stops the Bitting and IsUserData writes.
            CutHistoryTheLatestProfileID = nProfileID;
            CutHistoryTheLatestSummary = sSummary;
            CutHistoryTheLatestBitting = sBitting;
            CutHistoryTheLatestIsUserData = bIsUserData;

            // At most one entry, the oldest at index 0, is dropped per call. With a cap of 50, the
            // 51st add removes the first. A loaded history longer than the cap shrinks by only one
            // entry per add.
            if (_CutHistory.Length > _MaxCutHistory)
            {
                CutHistoryDeleteOfIndex(0);
            }

            _modified = true;
        }
        public static void CutHistoryDeleteOfIndex(int index)
        {
            if (_CutHistory == null)
            {
                return;
            }

            // An index at or past the end is ignored. The index must not be negative, because
            // RemoveAt throws for it.
            if (index >= _CutHistory.Length)
            {
                return;
            }

            List<string> wl = _CutHistory.ToList();
            wl.RemoveAt(index);
            _CutHistory = wl.ToArray();

            _modified = true;
        }

        public static string[] Favorite
        {
            set
            {
                if (_Favorite != value) { _modified = true; }
                _Favorite = value;
            }
            get
            {
                return _Favorite;
            }
        }
        /// <summary>
        /// Favorite entries have the form "ProfileID$Summary$IsUserData". Unlike the cut history,
        /// there is no duplicate check and no cap.
        /// </summary>
        public static void FavoriteAddNew(int nProfileID, string sSummary, bool IsUserData)
        {
            if (_Favorite == null)
            {
                _Favorite = new string[] { "$$" };
            }
            else
            {
                Array.Resize(ref _Favorite, _Favorite.Length + 1);
                // This placeholder is overwritten at once by the assignment after the branch.
                _Favorite[_Favorite.Length - 1] = "$$";
            }
            _Favorite[_Favorite.Length - 1] = nProfileID + "$" + sSummary + "$" + IsUserData;
            _modified = true;
        }
        /// <summary>
        /// Same rule as the cut history: an index past the end is ignored, and the index must not
        /// be negative.
        /// </summary>
        public static void FavoriteDeleteOfIndex(int index)
        {
            if (_Favorite == null)
            {
                return;
            }

            if (index >= _Favorite.Length)
            {
                return;
            }

            List<string> wl = _Favorite.ToList();
            wl.RemoveAt(index);
            _Favorite = wl.ToArray();

            _modified = true;
        }

        public static string COMPort
        {
            set
            {
                if (_COMPort != value) { _modified = true; }
                _COMPort = value;
            }
            get
            {
                return _COMPort;
            }
        }
        public static string[] SkipAutomobileList
        {
            set
            {
                if (_SkipAutomobileList != value) { _modified = true; }
                _SkipAutomobileList = value;
            }
            get
            {
                return _SkipAutomobileList;
            }
        }
        public static string[] SkipMotorcycleList
        {
            set
            {
                if (_SkipMotorcycleList != value) { _modified = true; }
                _SkipMotorcycleList = value;
            }
            get
            {
                return _SkipMotorcycleList;
            }
        }
        public static string[] SkipStandardList
        {
            set
            {
                if (_SkipStandardList != value) { _modified = true; }
                _SkipStandardList = value;
            }
            get
            {
                return _SkipStandardList;
            }
        }
        public static string[] SkipDimpleList
        {
            set
            {
                if (_SkipDimpleList != value) { _modified = true; }
                _SkipDimpleList = value;
            }
            get
            {
                return _SkipDimpleList;
            }
        }
        public static string[] SkipTubularList
        {
            set
            {
                if (_SkipTubularList != value) { _modified = true; }
                _SkipTubularList = value;
            }
            get
            {
                return _SkipTubularList;
            }
        }
        public static string[] SkipKeyBlankMfgList
        {
            set
            {
                if (_SkipKeyBlankMfgList != value) { _modified = true; }
                _SkipKeyBlankMfgList = value;
            }
            get
            {
                return _SkipKeyBlankMfgList;
            }
        }

        public static int TraceResolution
        {
            set
            {
                if (_TraceResolution != value) { _modified = true; }
                _TraceResolution = value;
            }
            get
            {
                return _TraceResolution;
            }
        }

        //======================================================
        // Variables
        //======================================================
        private static bool _modified = false;

        private static int _CutStandardKeyShoulderAutoSense = 0;
        private static int _CutStandardKeyTipAutoSense = 0;
        private static int _CutLaserKeyShoulderAutoSense = 1;
        private static int _CutLaserKeyTipAutoSense = 1;
        private static int _CutDimpleKeyTipAutoSense = 3;

        private static int _DecodeStandardKeyShoulderAutoSense = 0;
        private static int _DecodeStandardKeyTipAutoSense = 0;
        private static int _DecodeLaserKeyShoulderAutoSense = 1;
        private static int _DecodeLaserKeyTipAutoSense = 1;
        private static int _DecodeDimpleKeyTipAutoSense = 3;

        private static string _LanguageFilePath = "";

        private static int _ZPitch = 1; // 0.08 mm
        private static int _CutSpeed = 3;
        private static int _AvaCutSpeed = 3;
        private static int _DimpleCutSpeed = 3;
        private static int _TibbeCutSpeed = 3;
        private static int _CopyCutSpeed = 3;

        private static double _DimpleCutterDiameter = 0.6; // mm

        private static bool _RoundOffDecoding = true;

        private static int _SearchTarget = 0;

        /// <summary>
        /// Not saved or loaded. Only this initializer and Reset set it.
        /// </summary>
        private static int _MaxCutHistory = 50;
        private static string[] _CutHistory = null;
        private static string[] _Favorite = null;

        private static string _COMPort = "";
        private static string[] _SkipAutomobileList = null;
        private static string[] _SkipMotorcycleList = null;
        private static string[] _SkipStandardList = null;
        private static string[] _SkipDimpleList = null;
        private static string[] _SkipTubularList = null;
        private static string[] _SkipKeyBlankMfgList = null;

        private static int _TraceResolution = 2;

    }

    public interface IControlBackground
	{
		//property
		Bitmap BackgroundImage { get;}	
	}
}
