// The namespace TeamLib is imported by some files (CharListUIItem, GauntletListUIItem, TutorialGuide);
// what they use from it (Singleton, GTable, ...) lives in the global namespace here.
namespace TeamLib
{
}
