/*
 * Defines an enumeration of column data types and one of column identifiers, plus a class that
 * pairs an identifier with a type and a visibility flag as one setting entry.
 */
namespace CcxEdit {
    /// <summary>
    /// 列のデータ型
    /// </summary>
    public enum ColumnType {
        /// <summary>
        /// Unknown is -1, outside the explicit values 0 to 4.
        /// </summary>
        Unknown = -1
        , Text = 0
        , Radio4 = 1
        , Date = 2
        , PatientID = 3
        , PatientName = 4
    }

    /// <summary>
    /// カラムID
    /// </summary>
    public enum ColumnIndex {
        /// <summary>
        /// Only Unknown has an explicit value, so PatientID becomes 0 and each later member counts
        /// up by one, for example Sex is 3 and Stored is 48; inserting or reordering members shifts
        /// every value after that point.
        /// </summary>
        Unknown = -1,
        PatientID, PatientNameKana, PatientName, Sex, DateOfBirth,
        Department, OrderID, DiseaseName, SurgicalItem, SurgicalSite, OperativeProcedure,
        OperatingSurgeon1, OperatingSurgeon2, OperatingSurgeon3, OperatingSurgeon4, OperatingSurgeon5,
        Anesthesiologist1, Anesthesiologist2, Anesthesiologist3, Anesthesiologist4, Anesthesiologist5,
        OperationRoom, Remark1, Remark2, Remark3, Remark4, Remark5,
        ID, ReceiptDivision, PrescriptionNumber, PrescriptionDate, PrescriptionValidityPeriod,
        InspectionDate, InspectionTime, InspectionDateTimeUtc, InspectionMethod, Confirmation2, Confirmation3,
        ProcessingFunction1, ProcessingFunction2, ProcessingFunction3, ProcessingFunction4, ProcessingFunction5,
        ProcessingFunction6, ProcessingFunction7, ProcessingFunction8, ProcessingFunction9, ProcessingFunction10,
        Stored
    }

    /// <summary>
    /// 列の設定（設定ファイルの1項目）
    /// </summary>
    public class ColumnAttribute {
        public ColumnIndex Index { get; set; }
        public ColumnType Type { get; set; }
        public bool Visible { get; set; }
    }
}
