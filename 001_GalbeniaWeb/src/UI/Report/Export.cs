/*
 * Turns a report description, posted by the browser as one escaped JSON string, into a spreadsheet
 * download. Initialize decodes the request and passes the parsed dictionary to one of three
 * writers chosen by Settings.WebExportMode: HSSF .xls or XSSF .xlsx, which share CreateExcel
 * through NPOI's IWorkbook, or Aspose .xls. Each writer fills the sheet top to bottom with a
 * running row index: an optional merged title, name/value master rows and a blank row, a bold
 * caption row, the client-supplied detail items, then any rows read from a server-side pager. The
 * field, caption and formatter lists are built in step and stay index-aligned, including after
 * ExpandColumn rewrites them. The response is cleared, given an attachment name built from the
 * current time, and filled with the workbook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Web;
using Microsoft.JScript;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.Util;
using NPOI.XSSF.UserModel;

using Galbenia.Web.Script;
using Galbenia.Web.Common;
using Galbenia.Web.Ajax;
using Galbenia.Common;
using static Galbenia.Web.Script.DbHelper;


namespace Galbenia.Web.UI.Report
{
	/// <summary>
	/// 导出报表到Excel.
	/// </summary>
	public class Export : FileContent
	{
		/// <summary>
		/// Extension used by both .xls writers; the .xlsx writer uses its own literal.
		/// </summary>
		private const string fileExt = ".xls";
		/// <summary>
		/// Data field name for a generated row-number column: when a row has no value under this
		/// name, the writers put the 1-based position of the item there instead.
		/// </summary>
		private const string cRowNo = "行号";
		
		/// <summary>
		/// Returns null both for a missing key and for a key stored with a null value, so callers
		/// cannot tell the two apart.
		/// </summary>
		private static object GetValue(IDictionary<string, object> dict, string key)
		{
			if (! dict.ContainsKey(key))
			{
				return null;
			}
			
			return dict[key];
		}
		
		/// <summary>
		/// The default applies only when the key is missing or null; an empty string is returned
		/// unchanged.
		/// </summary>
		private static string GetString(IDictionary<string, object> dict, string key, string defaultValue)
		{
			var s = GetString(dict, key);
			return s ?? defaultValue;
		}
		
		/// <summary>
		/// Any non-null value is turned into text with ToString, so a stored number 5 comes back as
		/// "5".
		/// </summary>
		private static string GetString(IDictionary<string, object> dict, string key)
		{
			var val = GetValue(dict, key);
			if (val == null)
			{
				return null;
			}
			
			return val.ToString();
		}
		
		/// <summary>
		/// Missing or null reads as false; a value that is not a boxed bool makes the cast throw
		/// InvalidCastException.
		/// </summary>
		private static bool GetBool(IDictionary<string, object> dict, string key)
		{
			var val = GetValue(dict, key);
			if (val == null)
			{
				return false;
			}
			
			return (bool) val;
		}
		
		/// <summary>
		/// Missing or null reads as -1, which GetDataFormatter's upperCaseKind test sends to the
		/// plain NumberFormatter; a value that is not a boxed int makes the cast throw.
		/// </summary>
		private static int GetInt(IDictionary<string, object> dict, string key)
		{
			var val = GetValue(dict, key);
			if (val == null)
			{
				return -1;
			}
			
			return (int) val;
		}
		
		/// <summary>
		/// A missing key gives null because casting null succeeds; a value of another type throws
		/// InvalidCastException.
		/// </summary>
		private static object[] GetArray(IDictionary<string, object> dict, string key)
		{
			return (object[]) GetValue(dict, key);
		}
		
		private static IDictionary<string, object> GetDict(IDictionary<string, object> dict, string key)
		{
			// Same rule as GetArray: missing gives null, and a value that is not a string-keyed
			// dictionary throws.
			return (IDictionary<string, object>) GetValue(dict, key);
		}
		
		/// <summary>
		/// 初始化.
		/// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The whole report description arrives in the single request value "data"; when it is
            // missing or empty the export stops with an exception asking the user to retry.
            string param = this.Request.Params["data"];
            if (string.IsNullOrEmpty(param))
            {
                throw new InvalidOperationException("可能是网络问题导致没有取到数据，请重试！");
            }
            // The value is escape-encoded by the client, so it is decoded with the JScript
            // unescape before being parsed as JSON.
            param = GlobalObject.unescape(param);

            // The parsed root must be an IHashObject; its keys reportName, masterFields,
            // detailFields, detailPagerId, fullDataMode, detailData and columnExpands drive
            // everything below.
            var data = (IHashObject)JavaScriptSerializer.CreateInstance().DeserializeObject(param);
            var title = GetString(data, "reportName");
            // NPOI writes .xls through HSSF, NPOI2007 writes .xlsx through XSSF, and any other
            // mode falls through to Aspose.
            if (Settings.WebExportMode == WebExportMode.NPOI)
            {
                NPOIExport(data, title);
            }
            else if (Settings.WebExportMode == WebExportMode.NPOI2007)
            {
                NPOIExport2007(data, title);
            }
            else
            {
                AsposeExport(data, title);
            }
                        
            this.End();
        }

        /// <summary>
        /// Aspose writer that follows the same layout steps as CreateExcel, so a layout change made
        /// in one has to be repeated in the other for both outputs to stay alike.
        /// </summary>
        private void AsposeExport(IHashObject data, string title)
        {
            var lic = new Aspose.Excel.License();
            lic.SetLicense("Aspose.Excel.lic");

            var excel = new Aspose.Excel.Excel();
            var sheet = excel.Worksheets[0];
            sheet.Name = GetSheetName(title);
            sheet.Cells.StandardWidth = 10.0D;
            var colCount = 0;
            var detailFields = GetArray(data, "detailFields");
            // colCount starts as the number of declared detail fields and is replaced later if
            // dynamic columns are expanded.
            colCount = detailFields != null ? detailFields.Length : 0;

            var rowIndex = 0;
            Aspose.Excel.Range row;
            Aspose.Excel.Cell cell;

            var masterFields = GetArray(data, "masterFields");

            if (!string.IsNullOrEmpty(title))
            {
                // The title spans at most 16 columns: 20 detail fields give a 16-wide title, 5
                // give 5, and no detail fields give 10.
                int colSpan = colCount > 0 ? Math.Min(16, colCount) : 10;
                sheet.Cells.SetRowHeight(rowIndex, 25.0D);
                // Passing a single value makes CreateRow merge the whole span into one cell.
                row = CreateRow(sheet, rowIndex, colSpan, new string[] {title}, true, null);
                cell = row[0, 0];
                InitCell(cell, 16, true);
                cell.Style.HorizontalAlignment = Aspose.Excel.TextAlignmentType.Center;
                cell.Style.VerticalAlignment = Aspose.Excel.TextAlignmentType.Center;
                rowIndex++;
            }

            //主站数据:
            if (masterFields != null)
            {
                // Each master field becomes a two-cell row, name then value, and only the name
                // cell is then set bold.
                foreach (IDictionary<string, object> item in masterFields)
                {
                    row = CreateRow(sheet, rowIndex, 2, new string[] { GetString(item, "name"), GetString(item, "value") }, false, null);
                    cell = row[0, 0];
                    InitCell(cell, 10, true);
                    rowIndex++;
                }
                // Leaves one empty row between the master block and the detail table.
                rowIndex++;
            }

            var detailPagerId = GetString(data, "detailPagerId");
            object allItems = null;
            IList<string> dataFields = null;
            IList<IDataFormatter> dataFormatters = null;
            if (detailFields != null)
            {
                // The three lists grow in step, so index c in each describes the same output
                // column.
                var columnCaptions = new List<string>(colCount);
                dataFields = new List<string>(colCount);
                dataFormatters = new List<IDataFormatter>(colCount);

                foreach (IHashObject field in detailFields)
                {
                    columnCaptions.Add(GetString(field, "name"));
                    dataFields.Add(GetString(field, "dataField"));
                    IDataFormatter dataFormatter = GetDataFormatter(field);
                    dataFormatters.Add(dataFormatter);
                }
                
                //获取动态列的当前数据集
                if (detailPagerId != null)
                {
                    // The pager id names a server-side data source whose rows are read directly
                    // instead of relying only on the rows the client sent.
                    var pager = GetPagerDataSource(detailPagerId);
                    var fullDataMode = GetBool(data, "fullDataMode");
                    // Only in full-data mode is the cache invalidated before reading and are
                    // dynamic columns expanded afterwards.
                    if (fullDataMode)
                    {
                        pager.InvalidateCache();
                    }
                    pager.IsReporting = true;
                    // A show-all pager is asked for every item with length -1; any other pager is
                    // asked for GetItemCount items from 0, and a negative count leaves allItems
                    // null so no pager rows are written.
                    if (pager is IPagerDataSourceSupportsShowAll)
                    {
                        allItems = pager.GetItemList(0, -1);
                    }
                    else
                    {
                        var count = pager.GetItemCount();
                        if (count >= 0)
                        {
                            allItems = pager.GetItemList(0, count);
                        }
                    }
                    if (fullDataMode && allItems != null && pager is IPagerDataColumnExpand)
                    {
                        ColumnExpandInfo columnExpandInfo = new ColumnExpandInfo();
                        ((IPagerDataColumnExpand)pager).ExpandColumn(columnExpandInfo);
                        // Expansion needs a group name and at least one caption from the pager;
                        // otherwise the declared columns are kept as they are.
                        if (!string.IsNullOrEmpty(columnExpandInfo.Name) && columnExpandInfo.Captions.Count > 0)
                        {
                            ExpandColumn(columnExpandInfo, data, detailFields, columnCaptions, dataFields, dataFormatters);
                            // ExpandColumn changed the list lengths, so colCount follows
                            // dataFields to size the caption row.
                            colCount = dataFields.Count;
                        }
                    }
                    // The cache is invalidated again after reading, whatever the mode.
                    pager.InvalidateCache();
                }

                // Bold caption row for the detail table, one cell per entry in columnCaptions.
                row = CreateRow(sheet, rowIndex, colCount, columnCaptions, true, null);
                rowIndex++;
            }

            // Rows sent by the client are written first and pager rows are appended below; each
            // set numbers its row-number column from 1 again.
            IDictionary<string, object> detailData = GetDict(data, "detailData");
            if (detailData != null)
            {
                var itemList = GetArray(detailData, "itemList");
                if (itemList != null)
                {
                    AddDetailData(sheet, ref rowIndex, itemList, dataFields, dataFormatters);
                }
            }

            if (allItems != null)
            {
                AddDetailPagerData(sheet, ref rowIndex, allItems, dataFields, dataFormatters);
            }

            // Clearing discards anything already buffered so the response body holds only the
            // workbook.
            var rsp = this.Context.Response;
            rsp.Clear();
            rsp.ContentType = "application/vnd.ms-excel";
            // The file name is the local time in the pattern yyyy_MM_dd-HH_mm_ss followed by .xls.
            var fileName = DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss") + fileExt;
			rsp.AppendHeader("content-disposition", WebUtils.EncodeAttachmentFileName(fileName));

            // Saved in the Excel 2003 format, matching the .xls extension and content type.
            excel.Save(rsp.OutputStream, Aspose.Excel.FileFormatType.Excel2003);
        }

        private void NPOIExport2007(IHashObject data, string title)
        {
            var workbook = new XSSFWorkbook();

            // The .xlsx path shares CreateExcel with the .xls path; only the workbook type and the
            // way it is sent differ.
            CreateExcel(data, title, workbook);

            SaveXlsx(workbook);
        }

        /// <summary>
        /// Builds the sheet into whichever NPOI workbook it is given. styleDictionary is created
        /// here per call because cell styles belong to one workbook, and it holds one style per
        /// RowKind for every cell written below.
        /// </summary>
        private void CreateExcel(IHashObject data, string title, IWorkbook workbook)
        {
            var sheet = workbook.CreateSheet(GetSheetName(title));
            sheet.DefaultColumnWidth = 10;
            var print = sheet.PrintSetup;
            // A4 paper with fit-to-page turned off, so printing follows the sheet's own column
            // widths.
            print.PaperSize = (short)PaperSize.A4;
            sheet.FitToPage = false;

            IDictionary<RowKind, ICellStyle> styleDictionary = new Dictionary<RowKind, ICellStyle>();

            var colCount = 0;
            var detailFields = GetArray(data, "detailFields");
            colCount = detailFields != null ? detailFields.Length : 0;

            var rowIndex = 0;
            ICell cell;

            var masterFields = GetArray(data, "masterFields");

            if (!string.IsNullOrEmpty(title))
            {
                int colSpan = colCount > 0 ? Math.Min(16, colCount) : 10;
                cell = CreateRow(sheet, rowIndex, colSpan, new string[] { title }, true, null, RowKind.Title, styleDictionary);
                // NPOI row height is in twentieths of a point, so 500 gives 25 points, the same
                // height as the Aspose title row.
                sheet.GetRow(rowIndex).Height = 500;
                // The alignment is set on the style cached for RowKind.Title, so it applies to
                // every Title cell rather than to a copy.
                cell.CellStyle.VerticalAlignment = VerticalAlignment.Center;
                cell.CellStyle.Alignment = HorizontalAlignment.Center;
                rowIndex++;
            }

            //主站数据:
            if (masterFields != null)
            {
                foreach (IDictionary<string, object> item in masterFields)
                {
                    // Master rows use the MasterFields style, created on the first master row and
                    // reused by the rest.
                    cell = CreateRow(sheet, rowIndex, 2, new string[] { GetString(item, "name"), GetString(item, "value") }, false, null, RowKind.MasterFields, styleDictionary);
                    InitCell(cell, 10, true, RowKind.MasterFields, styleDictionary);
                    rowIndex++;
                }
                rowIndex++;
            }

            var detailPagerId = GetString(data, "detailPagerId");
            object allItems = null;
            IList<string> dataFields = null;
            IList<IDataFormatter> dataFormatters = null;
            if (detailFields != null)
            {
                var columnCaptions = new List<string>(colCount);
                dataFields = new List<string>(colCount);
                dataFormatters = new List<IDataFormatter>(colCount);

                foreach (IHashObject field in detailFields)
                {
                    columnCaptions.Add(GetString(field, "name"));
                    dataFields.Add(GetString(field, "dataField"));
                    IDataFormatter dataFormatter = GetDataFormatter(field);
                    dataFormatters.Add(dataFormatter);
                }

                //获取动态列的当前数据集
                if (detailPagerId != null)
                {
                    var pager = GetPagerDataSource(detailPagerId);
                    var fullDataMode = GetBool(data, "fullDataMode");
                    if (fullDataMode)
                    {
                        pager.InvalidateCache();
                    }
                    pager.IsReporting = true;
                    //显示所有记录的模式
                    if (pager is IPagerDataSourceSupportsShowAll)
                    {
                        // A length of -1 asks a show-all pager for all of its items at once.
                        allItems = pager.GetItemList(0, -1);
                    }
                    //显示当前记录的模式
                    else
                    {
                        // Without show-all support, the item count is read first and exactly that
                        // many items are requested from index 0.
                        var count = pager.GetItemCount();
                        if (count >= 0)
                        {
                            allItems = pager.GetItemList(0, count);
                        }
                    }
                    if (fullDataMode && allItems != null && pager is IPagerDataColumnExpand)
                    {
                        ColumnExpandInfo columnExpandInfo = new ColumnExpandInfo();
                        ((IPagerDataColumnExpand)pager).ExpandColumn(columnExpandInfo);
                        if (!string.IsNullOrEmpty(columnExpandInfo.Name) && columnExpandInfo.Captions.Count > 0)
                        {
                            ExpandColumn(columnExpandInfo, data, detailFields, columnCaptions, dataFields, dataFormatters);
                            // Keeps the caption row width equal to the expanded column count.
                            colCount = dataFields.Count;
                        }
                    }
                    pager.InvalidateCache();
                }

                // The caption row uses the ColumnName style, bold since this is the first
                // ColumnName cell.
                cell = CreateRow(sheet, rowIndex, colCount, columnCaptions, true, null, RowKind.ColumnName, styleDictionary);
                rowIndex++;
            }

            IDictionary<string, object> detailData = GetDict(data, "detailData");
            if (detailData != null)
            {
                var itemList = GetArray(detailData, "itemList");
                if (itemList != null)
                {
                    AddDetailData(sheet, ref rowIndex, itemList, dataFields, dataFormatters, styleDictionary);
                }
            }

            if (allItems != null)
            {
                // Pager rows go below any client rows because rowIndex is passed by reference and
                // keeps advancing.
                AddDetailPagerData(sheet, ref rowIndex, allItems, dataFields, dataFormatters, styleDictionary);

            }
        }

        /// <summary>
        /// The .xlsx bytes pass through a temporary file under the application's data folder, named
        /// with a new GUID so concurrent exports do not share a file; File.Create throws if that
        /// folder does not exist.
        /// </summary>
        private void SaveXlsx(XSSFWorkbook workbook)
        {
            var rsp = this.Context.Response;
            rsp.Clear();
            rsp.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
            var fileName = DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss") + ".xlsx";
            rsp.AppendHeader("Content-Disposition", WebUtils.EncodeAttachmentFileName(fileName));

            var dataFileName = Guid.NewGuid().ToString();
            var filePath = AppDomain.CurrentDomain.BaseDirectory + "data\\" + dataFileName;

            using (FileStream writerFile = File.Create(filePath))
            {
                workbook.Write(writerFile);
            }

            // The file is deleted only after Flush, once its contents have been written to the
            // response.
            rsp.WriteFile(filePath);
            rsp.Flush();

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

		private void NPOIExport(IHashObject data, string title)
        {
			var workbook = new HSSFWorkbook();
			// Document summary information with a Company value is attached to the HSSF workbook
			// before the sheet is built.
			var dsi = PropertySetFactory.CreateDocumentSummaryInformation();
			dsi.Company = "示例单位";
			workbook.DocumentSummaryInformation = dsi;

			CreateExcel(data, title, workbook);
			
    		var rsp = this.Context.Response;
    		rsp.Clear();
    		rsp.ContentType = "application/vnd.ms-excel";
    		var fileName = DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss") + fileExt;
			rsp.AppendHeader("content-disposition", WebUtils.EncodeAttachmentFileName(fileName));
			using (MemoryStream writer = new MemoryStream())
            {
                workbook.Write(writer);
                // ToArray copies only the bytes actually written, not the whole internal buffer.
                rsp.BinaryWrite(writer.ToArray());
            }
		}

		/// <summary>
		/// A non-empty replaceText wins over columnType. An unknown or missing columnType gives
		/// null, and a null formatter leaves the raw value in the cell.
		/// </summary>
		private static IDataFormatter GetDataFormatter(IHashObject field)
		{
			IDataFormatter dataFormatter = null;
			
			//替换字符串
			var displayFormat = GetString(field, "replaceText");
			if (!string.IsNullOrEmpty(displayFormat))
			{
				dataFormatter = new ReplaceTextFormatter(displayFormat);
			}
			
			else
			{
				var columnType = GetString(field, "columnType");
				switch (columnType)
				{
					case "Number":
						// Missing decimalDigits or decimalScale read as -1 and are passed to the
						// formatter as they are.
						var decimalDigits = GetDecimalDigits(field);
						var decimalScale = GetDecimalScale(field);
						var upperCaseKind = GetInt(field, "upperCaseKind");
						// upperCaseKind missing (-1) or 0 gives a NumberFormatter; a positive
						// value selects the upper-case formatter, whose digit count is
						// decimalDigits when positive and decimalScale otherwise: digits missing
						// and scale 2 give 2.
						if (upperCaseKind <= 0)
						{
							dataFormatter = new NumberFormatter(decimalDigits, decimalScale, GetDisplayThousandSeparator(field), false);
						}
						else
						{
							dataFormatter = new NumberUpperCaseFormatter(decimalDigits > 0 ? decimalDigits : decimalScale, (NumberUpperCaseKind)upperCaseKind);
						}
						break;
					case "Percent":
						// Same settings as a Number column, with the final flag set to true for
						// percent output.
						dataFormatter = new NumberFormatter(GetDecimalDigits(field), GetDecimalScale(field), GetDisplayThousandSeparator(field), true);
						break;
					case "Date":
						// Date passes true and DateTime passes false to the same formatter.
						dataFormatter = new DateTimeFormatter(true);
						break;
					case "DateTime":
						dataFormatter = new DateTimeFormatter(false);
						break;
					case "DropDown":
						//获取下拉列表数据源
						dataFormatter = new Galbenia.Web.UI.Report.DropDownFormatter(GetValue(field, "itemData") as IHashObject);
						break;
				}
			}
			return dataFormatter;
		}

        /// <summary>
        /// Replaces the contiguous run of declared fields whose groupName equals info.Name with the
        /// columns the pager reports, editing captions, dataFields and dataFormatters in place and
        /// keeping their indexes aligned.
        /// </summary>
        private void ExpandColumn(ColumnExpandInfo info, IHashObject data, object[] detailFields, IList<string> captions, IList<string> dataFields, IList<IDataFormatter> dataFormatters)
        {
            int expandColCount = 0;
            int expandColIndex = -1;
            int i = 0;
            // Finds the index of the first grouped field and how many grouped fields there are;
            // with fields A, B(g), C(g), D this gives index 1 and count 2.
            foreach (IDictionary<string, object> field in detailFields)
            {
                var groupName = GetString(field, "groupName");
                if (groupName == info.Name)
                {
                    if (expandColIndex < 0)
                    {
                        expandColIndex = i;
                    }
                    expandColCount++;
                }
                i++;
            }
            // No field carries the group name, so there is nowhere to insert the new columns.
            if (expandColIndex < 0)
            {
                throw new InvalidOperationException("找不到展开列 " + info.Name);
            }

            var cols = info.DataFields.Count;
            // rowCount is the number of sub-columns per caption: 6 data fields over 3 captions
            // give 2.
            var rowCount = cols / (info.Captions.Count);
            // One sub-column per caption: every new column reuses the formatter of the first
            // grouped field.
            if (rowCount == 1)
            {
                //按列展开为简单列。
                IDataFormatter df = dataFormatters[expandColIndex];
                // Removal runs from the highest index down so the lower indexes stay valid; the
                // group is taken to be contiguous from expandColIndex.
                for (var j = expandColCount - 1; j >= 0; j--)
                {
                    i = expandColIndex + j;
                    dataFields.RemoveAt(i);
                    captions.RemoveAt(i);
                    dataFormatters.RemoveAt(i);
                }
                // New columns are inserted where the group started, pushing the fields after the
                // group to the right.
                for (var j = 0; j < cols; j++)
                {
                    i = expandColIndex + j;
                    dataFields.Insert(i, info.DataFields[j]);
                    captions.Insert(i, info.Captions[j]);
                    dataFormatters.Insert(i, df);
                }
            }
            else
            {
                // Several sub-columns per caption need definitions sent by the client under
                // columnExpands, keyed by the group name.
                var dict = data.GetValue<IHashObject>("columnExpands");
                object[] expandDef = null;
                if (dict != null)
                {
                    expandDef = dict.GetValue<object[]>(info.Name);
                }
                if (expandDef == null)
                {
                    throw new InvalidOperationException(string.Format("找不到展开信息 {0}", info.Name));
                }
                // There must be exactly one definition per sub-column.
                if (expandDef.Length != rowCount)
                {
                    throw new InvalidOperationException(string.Format("展开信息 {0} 元素个数不对 {1}，应该是 {2}", info.Name, expandDef.Length, rowCount));
                }

                IList<IDataFormatter> tempFormatters = new List<IDataFormatter>(rowCount);
                IList<string> tempCaptions = new List<string>(rowCount);
                // Each definition supplies a formatter and a caption suffix for one sub-column
                // position.
                foreach (IHashObject item in expandDef)
                {
                    tempFormatters.Add(GetDataFormatter(item));
                    tempCaptions.Add(item.GetValue<string>("caption"));
                }

                //先删除旧列，倒序删除
                for (var j = expandColCount - 1; j >= 0; j--)
                {
                    i = expandColIndex + j;
                    dataFields.RemoveAt(i);
                    captions.RemoveAt(i);
                    dataFormatters.RemoveAt(i);
                }
                for (var j = 0; j < cols; j++)
                {
                    i = expandColIndex + j;
                    dataFields.Insert(i, info.DataFields[j]);
                    // With captions P, Q, R and suffixes x, y, the six new columns are Px, Py, Qx,
                    // Qy, Rx, Ry, so info.DataFields must list all sub-columns of one caption
                    // before the next caption.
                    var index = j % rowCount;
                    var caption = info.Captions[j / rowCount] + tempCaptions[index]; //注意索引决定顺序！
                    captions.Insert(i, caption);
                    dataFormatters.Insert(i, tempFormatters[index]);
                }
            }
        }

        private static int GetDecimalDigits(IDictionary<string, object> field)
        {
            return GetInt(field, "decimalDigits");
        }

        private static int GetDecimalScale(IDictionary<string, object> field)
        {
            return GetInt(field, "decimalScale");
        }

        private static bool GetDisplayThousandSeparator(IDictionary<string, object> field)
        {
            // The key is matched exactly as written, so renaming it here alone would make every
            // field read false.
            return GetBool(field, "displayThousandSeperator");
        }

        /// <summary>
        /// Square brackets, which Excel does not allow in sheet names, become full-width brackets;
        /// an empty title gives a fixed default name.
        /// </summary>
        private static string GetSheetName(string title)
        {
            if (!string.IsNullOrEmpty(title))
            {
                return title.Replace('[', '【').Replace(']', '】');
            }
            return "导出数据";
        }

        /// <summary>
        /// Row numbers are 1-based: item index 0 becomes 1.
        /// </summary>
        private static object GetRowNo(int itemIndex)
        {
            return itemIndex + 1;
        }

        /// <summary>
        /// Writes client-sent items, each a dictionary keyed by data field.
        /// </summary>
        private static void AddDetailData(Aspose.Excel.Worksheet sheet, ref int rowIndex, object[] itemList, IList<string> dataFields, IList<IDataFormatter> dataFormatters)
        {
            var cols = dataFields.Count;
            var itemIndex = 0;
            foreach (IDictionary<string, object> item in itemList)
            {
                var values = new object[cols];
                for (var c = 0; c < cols; c++)
                {
                    var dataField = dataFields[c];
                    // Keys are matched exactly; a value stored under the row-number name wins over
                    // the generated number, and any other missing key leaves the cell empty.
                    if (item.ContainsKey(dataField))
                    {
                        values[c] = item[dataField];
                    }
                    else if (dataField == cRowNo)
                    {
                        values[c] = GetRowNo(itemIndex);
                    }
                }
                CreateRow(sheet, rowIndex, cols, values, false, dataFormatters);
                rowIndex++;
                itemIndex++;
            }
        }

        /// <summary>
        /// NPOI version of the same loop, writing every row with the Details style.
        /// </summary>
        private static void AddDetailData(NPOI.SS.UserModel.ISheet sheet, ref int rowIndex, object[] itemList, IList<string> dataFields, IList<IDataFormatter> dataFormatters, IDictionary<RowKind, ICellStyle> styleDictionary)
        {
            var cols = dataFields.Count;
            var itemIndex = 0;
            foreach (IDictionary<string, object> item in itemList)
            {
                var values = new object[cols];
                for (var c = 0; c < cols; c++)
                {
                    var dataField = dataFields[c];
                    if (item.ContainsKey(dataField))
                    {
                        values[c] = item[dataField];
                    }
                    else if (dataField == cRowNo)
                    {
                        values[c] = GetRowNo(itemIndex);
                    }
                }
                CreateRow(sheet, rowIndex, cols, values, false, dataFormatters, RowKind.Details, styleDictionary);
                rowIndex++;
                itemIndex++;
            }
        }

        /// <summary>
        /// Writes pager items, which arrive either as a _ScriptDbItemList of positional rows or as
        /// any other enumerable of objects.
        /// </summary>
        private static void AddDetailPagerData(Aspose.Excel.Worksheet sheet, ref int rowIndex, object itemData, IList<string> dataFields, IList<IDataFormatter> dataFormatters)
        {
            var itemIndex = 0;
            if (itemData is _ScriptDbItemList)
            {
                // A new column lookup cache per call, filled while the first row is read and
                // reused for every later row.
                Dictionary<string, CellDataFormatter> dictionary = new Dictionary<string, CellDataFormatter>();
                var list = (_ScriptDbItemList)itemData;
                var items = list.rows;                
                foreach (object[] item in items)
                {
                    var values = GetRowValues(itemIndex, item, list.fields, dataFields, dataFormatters, dictionary);
                    // The width is taken from the values built for this row, which has one entry
                    // per data field.
                    CreateRow(sheet, rowIndex, values.Length, values, false, dataFormatters);
                    rowIndex++;
                    itemIndex++;
                }
            }
            //没有分页遍历引擎的数据对象
            else if (itemData is IEnumerable)
            {
                foreach (object item in (IEnumerable)itemData)
                {
                    // Null items are skipped without using up a row number.
                    if (item == null)
                    {
                        continue;
                    }
                    var values = GetPropValues(itemIndex, item, dataFields);
                    CreateRow(sheet, rowIndex, values.Length, values, false, dataFormatters);
                    rowIndex++;
                    itemIndex++;
                }
            }
            else
            {
                // Any other result type stops the export.
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// NPOI version of the same dispatch, writing every row with the Details style.
        /// </summary>
        private static void AddDetailPagerData(NPOI.SS.UserModel.ISheet sheet, ref int rowIndex, object itemData,
            IList<string> dataFields, IList<IDataFormatter> dataFormatters, IDictionary<RowKind, ICellStyle> styleDictionary)
        {
            var itemIndex = 0;
            if (itemData is _ScriptDbItemList)
            {
                var list = (_ScriptDbItemList)itemData;
                var items = list.rows;
                Dictionary<string, CellDataFormatter> dictionary = new Dictionary<string, CellDataFormatter>();
                foreach (object[] item in items)
                {
                    var values = GetRowValues(itemIndex, item, list.fields, dataFields, dataFormatters, dictionary);
                    CreateRow(sheet, rowIndex, values.Length, values, false, dataFormatters, RowKind.Details, styleDictionary);
                    rowIndex++;
                    itemIndex++;
                }
            }
            //没有分页遍历引擎的数据对象
            else if (itemData is IEnumerable)
            {
                foreach (object item in (IEnumerable)itemData)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    var values = GetPropValues(itemIndex, item, dataFields);
                    CreateRow(sheet, rowIndex, values.Length, values, false, dataFormatters, RowKind.Details, styleDictionary);
                    rowIndex++;
                    itemIndex++;
                }
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// 如果传递了数据格式器，则dataFormatters与dataFields必须匹配。
        /// </summary>
		private static object[] GetRowValues(int itemIndex, object[] rowData, string[] rowFields, IList<string> dataFields, IList<IDataFormatter> dataFormatters, Dictionary<string, CellDataFormatter> dictionary = null)
		{
			// Builds one row in data-field order. Column positions are looked up once by
			// GetRowValue and then reused: with dataFields Name, Amt and row fields ID, AMT, NAME,
			// the first row finds Name at 2 and Amt at 1, and later rows read those indexes
			// directly.
			var cols = dataFields.Count;
			var values = new object[cols];
			for (var i = 0; i < cols; i++)
			{
                CellDataFormatter cellDataFormatter;
                bool flag = dictionary.TryGetValue(dataFields[i], out cellDataFormatter);
                if (flag == true)
                {
                    // A cached column goes through its cached formatter, or is copied raw if that
                    // formatter is null.
                    values[i] = cellDataFormatter.Formatter != null ? cellDataFormatter.Formatter.Format(rowData[cellDataFormatter.ColumnIndex]) : rowData[cellDataFormatter.ColumnIndex];
                }
                else
                {
                    // dataFormatters may be null, in which case values stay unformatted.
                    var dataFormatter = dataFormatters != null ? dataFormatters[i] : null;
                    values[i] = GetRowValue(itemIndex, rowData, rowFields, dataFields[i], dataFormatter, dictionary);
                }
                
			}
			return values;
		}
		
		/// <summary>
		/// Scans the row's field names case-insensitively and records the first match and its
		/// formatter in the cache, keyed by the data field text.
		/// </summary>
		private static object GetRowValue(int itemIndex, object[] rowData, string[] rowFields, string dataField, IDataFormatter dataFormatter, Dictionary<string, CellDataFormatter> dictionary)
		{
			for (var i = 0; i < rowFields.Length; i++)
			{
                // The cache key is the data field as written, while the match ignores case, so
                // "Amt" can map to a row field "AMT".
                if (StringUtils.EqualsIgnoreCase(rowFields[i], dataField))
                {
                    CellDataFormatter cellDataFormatter = new CellDataFormatter();
                    cellDataFormatter.ColumnIndex = i;
                    cellDataFormatter.Formatter = dataFormatter;

                    dictionary.Add(dataField, cellDataFormatter);

                    var val = rowData[i];
                    if (dataFormatter == null)
                    {
                        return val;
                    }
                    else
                    {
                        return dataFormatter.Format(val);
                    }
                }
                else if (dataField == cRowNo)
                {
                    // The row-number column is returned without being cached, so each row computes
                    // its own number from itemIndex.
                    return GetRowNo(itemIndex);
                }
			}
			// No matching field gives an empty cell; an empty rowFields array gives null even for
			// the row-number column.
			return null;
		}
		
		/// <summary>
		/// Reads values from arbitrary objects by data field name.
		/// </summary>
		private static object[] GetPropValues(int itemIndex, object item, IList<string> dataFields)
		{
			var cols = dataFields.Count;
			var values = new object[cols];
            for (int c = 0; c < cols; c++)
            {
                var dataField = dataFields[c];
                bool got = false;

                // Dictionary items are tried first by exact key.
                if (item is IDictionary)
                {
                    IDictionary dict = (IDictionary)item;
                    if (dict.Contains(dataField))
                    {
                        values[c] = dict[dataField];
                        got = true;
                    }
                }
                if (! got)
                {
                    // When the key is absent, or the item is not a dictionary, a property of that
                    // name is looked up through ReflectionUtils.
                    var prop = ReflectionUtils.FindProp(item, dataField);
                    got = prop != null;
                    values[c] = got ? prop.Value : null;
                }
                // The row number is used only when neither a key nor a property supplied a value.
                if (!got && dataField == cRowNo)
                {
                    values[c] = GetRowNo(itemIndex);
                }
            }
			return values;
		}

        /// <summary>
        /// Writes one row and returns its first cell. The dataFormatters argument is not read here;
        /// formatted values come from the callers.
        /// </summary>
        private static ICell CreateRow(NPOI.SS.UserModel.ISheet sheet, int rowIndex, int columnCount, IList values, bool isBold, IList<IDataFormatter> dataFormatters, RowKind kind, IDictionary<RowKind, ICellStyle> styleDictionary)
        {
            // Despite its name, rowCount caps the number of columns written: 500 for .xlsx and 256
            // otherwise.
            int rowCount = (Settings.WebExportMode == WebExportMode.NPOI2007) ? 500 : 256;

            var row = sheet.CreateRow(rowIndex);

            //合并单元格 这个必须加在这里而不是循环后面。。。。。
            if (values.Count == 1 && Math.Min(columnCount, rowCount) > 1)
            {
                // A single value spans columns 0 to min(columnCount, cap) - 1: 300 columns in .xls
                // merge 0 to 255, and a one-column row is not merged.
                var rangeNpoi = new NPOI.SS.Util.CellRangeAddress(rowIndex, rowIndex, 0, Math.Min(columnCount, rowCount) - 1);
                sheet.AddMergedRegion(rangeNpoi);
            }

            // Values beyond the cap are dropped.
            for (int i = 0, n = Math.Min(values.Count, rowCount); i < n; i++)
            {
                var cell = row.CreateCell(i);
                InitCell(cell, 10, isBold, kind, styleDictionary);

                var val = values[i];
                if (val != null)
                {
                    Type type = val.GetType();
                    if (type == typeof(string))
                    {
                        cell.SetCellValue((string)val);
                    }
                    else if (type == typeof(ulong) || type == typeof(long) || type == typeof(char))
                    {
                        // long, ulong and char values are stored as text, not numbers.
                        cell.SetCellValue(System.Convert.ToString(val));
                    }
                    else if (type == typeof(int))
                    {
                        // Only a boxed int takes this branch; other numeric types need their own
                        // case.
                        cell.SetCellValue((int)val);
                    }
                    else if (type == typeof(bool))
                    {
                        // Booleans are shown as a check mark or a cross rather than TRUE or FALSE.
                        cell.SetCellValue((bool)val ? "√" : "×");
                    }
                    else if (type == typeof(decimal))
                    {
                        // Decimals are stored as double.
                        cell.SetCellValue(decimal.ToDouble((decimal)val));
                    }
                    else if (type == typeof(double))
                    {
                        cell.SetCellValue((double)val);
                    }
                    else if (type == typeof(DateTime))
                    {
                        cell.SetCellValue((DateTime)val);
                    }
                    else if (type == typeof(sbyte) || type == typeof(short) || type == typeof(byte))
                    {
                        // Small integer types are widened to int.
                        cell.SetCellValue(System.Convert.ToInt32(val));
                    }
                    else if (type != typeof(System.DBNull))
                    {
                        // DBNull leaves the cell empty, while any other type not listed, such as
                        // float or Guid, stops the export.
                        throw new InvalidOperationException(string.Format("不支持的数据类型 {0}: {1}", type.Name, val));
                    }
                }
            }

            return row.Cells[0];
        }

        /// <summary>
        /// Styles are cached per RowKind, so the first call for a kind fixes its font for every
        /// later cell of that kind and later size or bold arguments have no effect on it; sharing
        /// one style per kind also avoids creating a new style for every cell.
        /// </summary>
        private static void InitCell(ICell cell, short fontSize, bool isBold, RowKind kind, IDictionary<RowKind, ICellStyle> styleDictionary)
        {
            ICellStyle style;
            //存储每种类型的Style，需要把常用的列进行统一归类
            if (!styleDictionary.ContainsKey(kind))
            {
                style = cell.Sheet.Workbook.CreateCellStyle();
                IFont font = cell.Sheet.Workbook.CreateFont();
                font.FontName = "宋体";
                // In NPOI mode the point size is multiplied by 20; in the other mode it is passed
                // unchanged.
                font.FontHeight = Settings.WebExportMode == WebExportMode.NPOI ? (fontSize * 20) : fontSize;
                // The bold weight value depends on the mode, and non-bold uses a fixed weight.
                font.Boldweight = isBold ? (Settings.WebExportMode == WebExportMode.NPOI ? (short)1000 : (short)FontBoldWeight.Bold) : (short)240;
                style.SetFont(font);
                styleDictionary.Add(kind, style);
            }
            else
            {
                // The key is known to exist here, so TryGetValue always finds a style.
                styleDictionary.TryGetValue(kind, out style);
            }
            cell.CellStyle = style;
        }

        /// <summary>
        /// Aspose row writer: builds a one-row range capped at 256 columns and returns it.
        /// </summary>
        private static Aspose.Excel.Range CreateRow(Aspose.Excel.Worksheet sheet, int rowIndex, int columnCount, IList values, bool isBold, IList<IDataFormatter> dataFormatters)
		{
            var row = sheet.Cells.CreateRange(rowIndex, 0, 1, Math.Min(columnCount, 256));
            
			//合并单元格 这个必须加在这里而不是循环后面。。。。。
			if (values.Count == 1)
			{
				// A single value merges the whole range, whatever its width.
				row.Merge();
			}

            for (int i = 0, n = Math.Min(values.Count, 256); i < n; i++)
            {
                var cell = row[0, i];
                InitCell(cell, 10, isBold);

                var val = values[i];
                if (val != null)
                {
                    Type type = val.GetType();
                    if (type == typeof(string))
                    {
                        cell.PutValue((string)val);
                    }
                    else if (type == typeof(ulong) || type == typeof(long) || type == typeof(char))
                    {
                        cell.PutValue(System.Convert.ToString(val));
                    }
                    else if (type == typeof(int))
                    {
                        cell.PutValue((int)val);
                    }
                    else if (type == typeof(bool))
                    {
                        cell.PutValue((bool)val ? "√" : "×");
                    }
                    else if (type == typeof(decimal))
                    {
                        cell.PutValue(decimal.ToDouble((decimal)val));
                    }
                    else if (type == typeof(double))
                    {
                        cell.PutValue((double)val);
                    }
                    else if (type == typeof(DateTime))
                    {
                        cell.PutValue((DateTime)val);
                    }
                    else if (type == typeof(sbyte) || type == typeof(short) || type == typeof(byte))
                    {
                        cell.PutValue(System.Convert.ToInt32(val));
                    }
                    else if (type != typeof(System.DBNull))
                    {
                        throw new InvalidOperationException(string.Format("不支持的数据类型 {0}: {1}", type.Name, val));
                    }
                    
                    // A formatter can also set a custom number format on the cell through
                    // GetCustomFormat; a null format keeps the cell's current one.
                    if (dataFormatters != null)
                    {
                        var df = dataFormatters[i];
                        if (df != null)
                        {
                            var formatText = df.GetCustomFormat(val);
                            if (formatText != null)
                            {
                                cell.Style.Custom = formatText;
                            }
                        }
                    }
                }
            }
            return row;
        }

		/// <summary>
		/// Font settings are applied to each cell's own style, with no sharing between cells.
		/// </summary>
		private static void InitCell(Aspose.Excel.Cell cell, short fontSize, bool isBold)
		{
            cell.Style.Font.Name = "宋体";
            cell.Style.Font.Size = fontSize;
            cell.Style.Font.IsBold = isBold;
		}

        /// <summary>
        /// Cached lookup for one data field: the position of that field in a _ScriptDbItemList row
        /// and the formatter for its column.
        /// </summary>
        private struct CellDataFormatter
        {
            public IDataFormatter Formatter { get; set; }
            public int ColumnIndex { get; set; }
        }

        /// <summary>
        /// Keys of the per-workbook style cache, one for each kind of row the NPOI writer produces.
        /// </summary>
        private enum RowKind
        {
            Title,
            MasterFields,
            ColumnName,
            Details
        }



    }
}
