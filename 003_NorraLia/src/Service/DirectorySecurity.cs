/*
 * Declares an internal class named DirectorySecurity with no members.
 */
namespace NorraLia.Service
{
	class DirectorySecurity
	{
	}
}
