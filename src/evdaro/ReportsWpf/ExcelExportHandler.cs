/*
 * Callback receiving a C1Excel workbook together with the report document being exported.
 */
using C1.C1Excel;

namespace evdaro.ReportsWpf
{
    public delegate void ExcelExportHandler(C1.C1Excel.C1XLBook book, DocumentBase document);
}
