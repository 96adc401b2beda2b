/*
 * LoadData trims the selected text, clears the earlier definitions and message, and raises the
 * loading flag. It then asks the configured dictionary URL for the word. A not-found reply sets a
 * message. Any other failure status makes EnsureSuccessStatusCode throw HttpRequestException,
 * which is logged and turned into a message. A successful reply is read as a JSON array of
 * Definition and added to the bound collection. Each property setter raises a change notification,
 * so the side panel follows every step.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DorvaTra.AppLog;
using DorvaTra.Properties;

namespace DorvaTra.UI.ViewModels
{
    /// <summary>
    /// View model for the definition side panel: asks the dictionary service for a word's
    /// definitions.
    /// </summary>
    public class DictViewModel : ViewModelBase
    {
        /// <summary>
        /// One client serves every lookup of this view model.
        /// </summary>
        private HttpClient client = new HttpClient();
        private string word;
        private string message;
        private bool isLoading;

        public string Word { get { return word; } set { word = value; OnPropertyChanged("Word"); } }
        public string Message { get { return message; } set { message = value; OnPropertyChanged("Message"); } }
        public bool Isloading { get { return isLoading; } set { isLoading = value; OnPropertyChanged("Isloading"); } }
        public ObservableCollection<Definition> Definitions { get; } = new ObservableCollection<Definition>();

        public async Task LoadData(string selectedText)
        {
            Word = selectedText.Trim();
            Message = null;
            // Old results are cleared before the request, so the panel never shows a mix of two
            // words.
            Definitions.Clear();
            Isloading = true;
            try
            {
                // The escaped word is appended directly to the URL; "heart attack" is sent as
                // heart%20attack.
                var response = await client.GetAsync(Settings.Default.DictionaryUrl + Uri.EscapeDataString(Word));
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    Message = $"No definitions found for '{Word}'.";
                }
                else
                {
                    var responseString = await response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
                    foreach (var definition in JsonConvert.DeserializeObject<Definition[]>(responseString))
                    {
                        Definitions.Add(definition);
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                Logger.Error("Dictionary-> " + ex.Message, ex);
                Message = "The dictionary cannot be reached.";
            }
            // Runs after both a reply and a caught HttpRequestException, so the loading flag goes
            // down in either case.
            Isloading = false;
        }
    }

    public class Definition
    {
        /// <summary>
        /// Maps the service's JSON names; "definition" fills Text.
        /// </summary>
        [JsonProperty("partOfSpeech")]
        public string PartOfSpeech { get; set; }

        [JsonProperty("definition")]
        public string Text { get; set; }
    }
}
