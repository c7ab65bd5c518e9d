/*
 * Serves a chart as a PNG: Initialize looks up the ChartParams stored in the session under the ID
 * query value, hands them to Draw and writes the encoded bitmap. Draw builds a ZedGraph pane from
 * the parameters' size, titles, fills and legend, then turns the data table into pie slices or bar
 * or line series. Column 0 of the table supplies the labels. Both the 404 path and the image path
 * end the response through End.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Web;
using Galbenia.Web.Script;
using Galbenia.Web.Script.UI.Charts;
using Galbenia.Web.UI.Report;
using ZedGraph;

namespace Galbenia.Web.UI.Chart
{
    /// <summary>
    /// _Sys/UI/Chart/Image.gspx?ID=clientId: the PNG of the chart whose ChartParams the Chart tag
    /// left in the session under its client ID, drawn with ZedGraph.
    /// </summary>
    public class Image : FileContent
    {
        public override void Initialize()
        {
            base.Initialize();
            HttpResponse response = Context.Response;
            ChartParams chartParams = Context.Session[Context.Request.QueryString["ID"] ?? ""] as ChartParams;
            // The as-cast turns an absent entry, or an object of another type, into null, which is
            // answered with 404.
            if (chartParams == null)
            {
                response.StatusCode = 404;
                End();
                return;
            }
            // The bitmap from Draw is owned and disposed here; the PNG is buffered in memory so
            // the whole image goes out in one BinaryWrite.
            using (Bitmap bitmap = Draw(chartParams))
            using (MemoryStream stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                response.ContentType = "image/png";
                response.BinaryWrite(stream.ToArray());
            }
            End();
        }

        internal static Bitmap Draw(ChartParams p)
        {
            // Non-positive sizes fall back to 400 by 300; for example, Width 0 and Height 250 give
            // a 400×250 image.
            int width = p.Width > 0 ? p.Width : 400;
            int height = p.Height > 0 ? p.Height : 300;
            GraphPane pane = new GraphPane(new RectangleF(0, 0, width, height), p.Title ?? "", p.AxisXTitle ?? "", p.AxisYTitle ?? "");
            if (!p.Color.IsEmpty) pane.Fill = p.IsGradientColor ? new Fill(Color.White, p.Color, 90f) : new Fill(p.Color);
            if (!p.PanelColor.IsEmpty) pane.Chart.Fill = new Fill(p.PanelColor);
            if (!p.LegendColor.IsEmpty) pane.Legend.Fill = new Fill(p.LegendColor);
            // Other positions are mapped by name, so each ChartLegendPos value besides None must
            // match a ZedGraph LegendPos name, or Enum.Parse throws.
            if (p.legendPos == ChartLegendPos.None) pane.Legend.IsVisible = false;
            else pane.Legend.Position = (LegendPos)Enum.Parse(typeof(LegendPos), p.legendPos.ToString());
            if (!string.IsNullOrEmpty(p.LegendFontName)) pane.Legend.FontSpec.Family = p.LegendFontName;
            if (p.LegendFontSize > 0) pane.Legend.FontSpec.Size = p.LegendFontSize;

            // One rotator is shared by all slices and series, so each one takes the next color in
            // turn.
            ColorSymbolRotator colors = new ColorSymbolRotator();
            DataTable data = p.DataSource != null ? p.DataSource.GetData() : null;
            // With no data source or fewer than two columns, the pane keeps only its titles and
            // fills.
            if (data != null && data.Columns.Count > 1)
            {
                string[] labels = new string[data.Rows.Count];
                for (int i = 0; i < labels.Length; i++) labels[i] = Convert.ToString(data.Rows[i][0]);
                // Pie mode reads only column 1, one slice per row, and ignores any further
                // columns.
                if (p.Mode == ChartMode.Pie)
                {
                    for (int i = 0; i < labels.Length; i++)
                    {
                        PieItem slice = pane.AddPieSlice(ToDouble(data.Rows[i][1]), colors.NextColor, 0, labels[i]);
                        slice.LabelType = p.pieLabelType;
                        slice.ValueDecimalDigits = p.DecimalScale;
                        if (!string.IsNullOrEmpty(p.LabelDetailFontName)) slice.LabelDetail.FontSpec.Family = p.LabelDetailFontName;
                        if (p.LabelDetailFontSize > 0) slice.LabelDetail.FontSpec.Size = p.LabelDetailFontSize;
                    }
                    pane.XAxis.IsVisible = pane.YAxis.IsVisible = false;
                }
                else
                {
                    // Each value column becomes one series named by its Caption; for example,
                    // columns Month, Sales and Cost give two series over the month labels.
                    for (int c = 1; c < data.Columns.Count; c++)
                    {
                        double[] values = new double[labels.Length];
                        for (int i = 0; i < values.Length; i++) values[i] = ToDouble(data.Rows[i][c]);
                        string name = data.Columns[c].Caption;
                        Color color = colors.NextColor;
                        if (p.Mode == ChartMode.Bar)
                        {
                            BarItem bar = pane.AddBar(name, null, values, color);
                            bar.Bar.Fill = p.IsGradientColor ? new Fill(color, Color.White, color) : new Fill(color);
                        }
                        else
                        {
                            pane.AddCurve(name, null, values, color, SymbolType.Circle);
                        }
                    }
                    pane.XAxis.Type = AxisType.Text;
                    pane.XAxis.Scale.TextLabels = labels;
                    // A negative DecimalScale is clamped, so -1 gives "F0" and 2 gives "F2" on the
                    // Y ticks.
                    pane.YAxis.Scale.Format = "F" + Math.Max(0, p.DecimalScale);
                }
            }
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // AxisChange must come before Draw so the scale ranges are computed from the added
                // data.
                pane.AxisChange(g);
                pane.Draw(g);
            }
            return bitmap;
        }

        private static double ToDouble(object value)
        {
            return value == null || value is DBNull ? 0 : Convert.ToDouble(value);
        }
    }
}
