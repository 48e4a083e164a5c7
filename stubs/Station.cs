// Stand-in for the controller station the host monitors: reads it from a plain text file into
// the host stand-in. The file's form is described in the README and in station.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IDataType;
using IOM;
using IVariable;
using IWorkSpace;

namespace OM.Model
{
    public static class Station
    {
        /// <summary>
        /// The caption of the host's selected tab.
        /// </summary>
        internal static string SelectedTab = "";

        public static void Load(string path)
        {
            OMDoc doc = OMDoc.GetInstance();
            OMOnlinePara para = new OMOnlinePara();
            RootOperator root = new RootOperator(new ProjectDocument(Path.GetFullPath(path).Replace('/', '\\')));
            List<string[]> vars = new List<string[]>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim() == "" || line.TrimStart().StartsWith("#"))
                    continue;
                string key = line.Substring(0, line.IndexOf('=')).Trim();
                string value = line.Substring(line.IndexOf('=') + 1).Trim();
                switch (key)
                {
                    case "mode": doc.AppMode = Parse<AppMode>(value); break;
                    case "status": doc.OMStatus = Parse<OMStatus>(value); break;
                    case "online": doc.OnlineResut = Parse<OnlineResut>(value); break;
                    case "station": para.nStaID = uint.Parse(value); break;
                    case "type": para.nStaType = uint.Parse(value); break;
                    case "slot": para.nCPUSlotNum = uint.Parse(value); break;
                    case "state": para.curState = Parse<RedundantState>(value); break;
                    case "partner": para.partnerState = Parse<RedundantState>(value); break;
                    case "tab": SelectedTab = value; break;
                    case "var": vars.Add(value.Split(',')); break;
                    default: throw new FormatException("Unknown station setting: " + key);
                }
            }
            foreach (string[] var in vars)
                root.Vars.Add(new VarEntity(var[0], Parse<VarType>("VarType_" + var[1]), var[2]));
            new OMService().InitialOMVars(root);

            doc.cpuForces[7] = new Dictionary<uint, IOMVarBase>();
            doc.cpuForces[8] = new Dictionary<uint, IOMVarBase>();
            for (int i = 0; i < vars.Count; i++)
            {
                List<IOMVarBase> bases = ((IOMVar)((VarEntity)root.Vars[i]).Tag).OMBaseList;
                bases[0].VarValue = ParseValue(vars[i][2], vars[i][3]);
                if (bases.Count > 1)
                    bases[1].VarValue = vars[i][4] == "Bad";
                if (vars[i][5] == "Y")
                {
                    foreach (IOMVarBase forced in bases)
                        doc.cpuForces[para.nCPUSlotNum][forced.VarOffset] = forced;
                }
            }
            doc.OMOnlinePara = para;
            doc.RootOperator = root;
        }

        private static T Parse<T>(string value)
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }

        /// <summary>
        /// Values are held as the add-in's import parses them: bool, 16-bit int or uint, and float.
        /// </summary>
        private static object ParseValue(string dataType, string value)
        {
            switch (dataType)
            {
                case DataTypeConst.boolType:
                case DataTypeConst.bool_signalType:
                    return bool.Parse(value);
                case DataTypeConst.intType:
                case DataTypeConst.shortType:
                case DataTypeConst.int_signalType:
                case DataTypeConst.device_signalType:
                    return short.Parse(value);
                case DataTypeConst.uintType:
                case DataTypeConst.ushortType:
                    return ushort.Parse(value);
                case DataTypeConst.realType:
                case DataTypeConst.floatType:
                case DataTypeConst.real_signalType:
                    return float.Parse(value, CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }
    }
}
