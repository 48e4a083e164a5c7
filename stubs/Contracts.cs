// Stand-in for the host's contract assemblies (models, documents, variables, data types, output,
// authorization, main window, graph); the host is not available here.
using System.Collections.Generic;

namespace ICommon
{
    public interface IModel
    {
        string Name { get; }
    }

    public enum FolderType { }

    public enum DocumentType
    {
        FunctionDoc
    }

    public interface IDocument
    {
        string FilePath { get; }
        IDocument[] GetSpecialChildrenDocument(DocumentType type);
    }

    public interface IDocumentFolder { }

    /// <summary>
    /// What the host asks of every add-in's service.
    /// </summary>
    public interface IService
    {
        IDocument CreateDocument(object documentData, IDocument parentDocument);
        IDocumentFolder CreateDocumentFolder(IDocument parentDoc, FolderType folderType);
        IModel CreateModel(IDocument parentDoc);
        bool DeleteModel(IModel mdl);
        bool DeleteDocument(IDocument doc);
        IModel FindModel(string oid);
        void Close(IDocument doc);
        bool ShowResources(bool isShowOrHide);
        void ShowModel(IModel md);
        List<IModel> GetCloneModels(List<IModel> models);
        bool PasteModels(IDocument doc);
        bool ReNameModel(IModel mdl, string NewName);
        void ShowProperty(IModel md, bool activatePanel);
    }
}

namespace IWorkSpace
{
    using ICommon;

    /// <summary>
    /// monitoringMode and masterMode are the add-in's names for OnLine and Simulator.
    /// </summary>
    public enum AppMode
    {
        OnLine = 1,
        Simulator = 2,
        monitoringMode = OnLine,
        masterMode = Simulator
    }

    public interface IOperatorDoc : IDocument { }

    public interface IWorkSpaceService
    {
        IDocument GetProjectDoc(IModel model);
    }
}

namespace IVariable
{
    using ICommon;

    public enum VarType
    {
        VarType_NullType,
        VarType_Input,
        VarType_Output,
        VarType_Local,
        VarType_Line
    }

    public interface IVarEntity : IModel
    {
        VarType VarEntityType { get; }
        string VarPropertyDataType { get; }
        object Tag { get; }
    }
}

namespace IDataType
{
    using System.Collections.Generic;

    public class DataTypeConst
    {
        public const string boolType = "bool";
        public const string intType = "int";
        public const string realType = "real";
        public const string floatType = "float";
        public const string shortType = "short";
        public const string ushortType = "ushort";
        public const string uintType = "uint";
        public const string bool_signalType = "bool_signal";
        public const string int_signalType = "int_signal";
        public const string real_signalType = "real_signal";
        public const string device_signalType = "device_signal";

        private static readonly DataTypeConst instance = new DataTypeConst();

        public static DataTypeConst GetInstance()
        {
            return instance;
        }

        public List<string> baseType = new List<string> { boolType, intType, realType, floatType, shortType, ushortType, uintType };
        public List<string> exType = new List<string> { bool_signalType, int_signalType, real_signalType, device_signalType };
    }
}

namespace OMCCComLib
{
    public enum DataType
    {
        BOOL,
        INT,
        REAL,
        BOOL_SIGNAL,
        INT_SIGNAL,
        REAL_SIGNAL,
        DEVICE_SIGNAL
    }

    public enum OMVarType
    {
        OMVar_WriteVar_Active,
        OMVar_WriteVar_Invalid,
        OMVar_ReadVar
    }
}

namespace IOutput
{
    public enum OutputType
    {
        ORTSim_DEBUG,
        ORTTimeTool_TRACE
    }

    public interface IOutputPanelService
    {
        void ActivatePanel(OutputType type);
        void SendOutputMessage(string message);
    }
}

namespace IAuthorization
{
    public enum RuleDetail
    {
        ModuleFunc6
    }

    public interface IAuthorizationService
    {
        bool HasAuthority(RuleDetail rule);
    }
}

namespace IMainAddIn
{
    public interface IMainAddInService
    {
        /// <summary>
        /// The caption of the host's selected tab.
        /// </summary>
        string GetSelectTabData();
    }
}

namespace IGraph
{
    public interface IGraphService { }
}
