/*
 * Moves table data between DataTable and the .xls format with NPOI's HSSF classes. The private
 * ExportDataTableToExcel builds a workbook in memory, and the public overload sends its bytes to
 * the current HTTP response as a download. RenderDataTableFromExcel reads one named sheet back
 * into a DataTable whose values are all strings.
 */
using System.Data;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;

namespace RecordDataService
{
    public class ExcalHelper
    {
        /// <summary>
        /// 将DataTable数据导入excel
        /// </summary>
        /// <param name="sourceTable">要导入的数据</param>
        /// <param name="sheetName">excel工作薄sheet的名称</param>
        static private Stream ExportDataTableToExcel(DataTable sourceTable, string sheetName)
        {

            HSSFWorkbook hssfworkbook = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();

            HSSFSheet sheet = (HSSFSheet)hssfworkbook.CreateSheet(sheetName);

            // Row 0 holds the column names, so data rows start at index 1.
            HSSFRow headerRow = (HSSFRow)sheet.CreateRow(0);

            // handling header.
            foreach (DataColumn column in sourceTable.Columns)
                headerRow.CreateCell(column.Ordinal).SetCellValue(column.ColumnName);

            // handling value.
            int rowIndex = 1;

            foreach (DataRow row in sourceTable.Rows)
            {
                HSSFRow dataRow = (HSSFRow)sheet.CreateRow(rowIndex);

                foreach (DataColumn column in sourceTable.Columns)
                {
                    // Every value is written as text through ToString, so numbers and dates become
                    // strings in the sheet and DBNull becomes an empty cell.
                    dataRow.CreateCell(column.Ordinal).SetCellValue(row[column].ToString());
                }

                rowIndex++;
            }
            hssfworkbook.Write(ms);
            ms.Flush();
            // Rewound so a reader of the returned stream starts at the first byte.
            ms.Position = 0;

            sheet = null;
            headerRow = null;
            hssfworkbook = null;

            return ms;
        }
        /// <summary>
        /// 导出xls
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="fileName"></param>
        /// <param name="sheetName"></param>
        static public void ExportDataTableToExcel(DataTable sourceTable, string fileName, string sheetName)
        {
            MemoryStream ms = ExportDataTableToExcel(sourceTable, sheetName) as MemoryStream;
            // The name gets ".xls" appended, so fileName is given without an extension.
            HttpContext.Current.Response.AppendHeader("Content-Disposition", "attachment;filename=" + fileName + ".xls");
            HttpContext.Current.Response.BinaryWrite(ms.ToArray());
            HttpContext.Current.Response.End();
            ms.Close();
            ms = null;
        }
        /// <summary>
        /// 将excel中的数据导入到DataTable中
        /// </summary>
        /// <param name="ExcelFileStream">excel文件流</param>
        /// <param name="SheetName">excel工作薄sheet的名称</param>
        /// <param name="HeaderRowIndex">列名所在行的索引</param>
        /// <returns>返回的DataTable</returns>
        static public DataTable RenderDataTableFromExcel(Stream ExcelFileStream, string SheetName, int HeaderRowIndex)
        {

            // This reads only the .xls format. The column count comes from the header row. A data
            // cell before the first or past the last header cell is dropped.
            HSSFWorkbook workbook = new HSSFWorkbook(ExcelFileStream);
            HSSFSheet sheet = (HSSFSheet)workbook.GetSheet(SheetName);
            DataTable table = new DataTable();

            HSSFRow headerRow = (HSSFRow)sheet.GetRow(HeaderRowIndex);
            // LastCellNum is one past the last cell index, which is why the loops use j <
            // cellCount.
            int cellCount = headerRow.LastCellNum;

            for (int j = headerRow.FirstCellNum; j < cellCount; j++)
            {
                DataColumn column = new DataColumn(headerRow.GetCell(j) == null ? "" : headerRow.GetCell(j).StringCellValue);
                table.Columns.Add(column);
            }
            // The loop starts right after the header row.
            for (int i = (HeaderRowIndex + 1); i <= sheet.LastRowNum; i++)
            {
                HSSFRow row = (HSSFRow)sheet.GetRow(i);
                DataRow dataRow = table.NewRow();

                if (row != null)
                {
                    // FirstCellNum is -1 for a row with no cells, and j >= 0 skips that row. Cells
                    // map by offset from the header's first cell: with the header in columns 2 to
                    // 5, a cell in column 4 lands in table column 2.
                    for (int j = row.FirstCellNum; j >= 0 && j < cellCount; j++)
                        if (row.GetCell(j) != null && j >= headerRow.FirstCellNum)
                            dataRow[j - headerRow.FirstCellNum] = row.GetCell(j).ToString();
                }

                // Missing or empty sheet rows still add an all-DBNull row, so a header at 0 with
                // LastRowNum 10 gives 10 rows.
                table.Rows.Add(dataRow);
            }
            // Closes the stream the caller passed in.
            ExcelFileStream.Close();
            sheet = null;
            workbook = null;
            return table;
        }
    }
}
