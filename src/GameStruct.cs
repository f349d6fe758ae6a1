// The namespace GameStruct is imported by MASkillBase and MAState; nothing in it is used.
namespace GameStruct
{
}
