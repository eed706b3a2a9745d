/*
 * Declares panel operations: loading from a CcpMedicalInfo, checking and clearing a dirty state,
 * and saving.
 */
using Carina.CaContentParser;

namespace CcxEdit {
    internal interface IPanel {
        void LoadConfigFromParser(CcpMedicalInfo medInfo);
        bool IsDirty();
        void Clean();
        void SaveConfigToParser();
    }
}
