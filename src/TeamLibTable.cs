// The namespace TeamLib.Table is imported by some files (CharListUIItem, GauntletListUIItem, TutorialGuide);
// the table classes (GTableMng, GTable, ITableHeader, TH*Table) live in the global namespace here.
namespace TeamLib.Table
{
}
