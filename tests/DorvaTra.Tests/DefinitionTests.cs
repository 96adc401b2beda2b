/*
 * Checks the dictionary view model against the local services script. A known word given with a
 * trailing space loads as "dog" with noun and verb definitions and no message. An unknown word
 * leaves no definitions and a not-found message.
 */
using System.Linq;
using DorvaTra.UI.ViewModels;
using Xunit;

namespace DorvaTra.Tests
{
    [Collection("services")]
    public class DefinitionTests
    {
        [Fact]
        public void KnownWordGivesItsDefinitionsAndAnUnknownOneAMessage()
        {
            var dictionary = new DictViewModel();
            // Wait blocks until the load's task ends, so the asserts see its final state.
            dictionary.LoadData("dog ").Wait();
            Assert.Equal("dog", dictionary.Word);
            Assert.Contains(dictionary.Definitions, d => d.PartOfSpeech == "noun" && d.Text.Contains("genus Canis"));
            Assert.Contains(dictionary.Definitions, d => d.PartOfSpeech == "verb");
            Assert.Null(dictionary.Message);
            Assert.False(dictionary.Isloading);

            dictionary.LoadData("xqzzyv").Wait();
            Assert.Empty(dictionary.Definitions);
            Assert.Equal("No definitions found for 'xqzzyv'.", dictionary.Message);
        }
    }
}
