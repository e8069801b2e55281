using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.Json;

namespace ZenbeTra.Localization
{
    /// <summary>
    /// Translated texts by key (the keys of Constants.Localization). A key with no translation is
    /// returned as it is.
    /// </summary>
    public class Localizer : INotifyPropertyChanged
    {
        public static Localizer Instance { get; } = new();

        private Dictionary<string, string> _strings = new();

        public event PropertyChangedEventHandler PropertyChanged;

        private Localizer()
        {
            LoadLanguage("English");
        }

        /// <summary>Loads Languages/{language}.json; bindings on the indexer refresh.</summary>
        public void LoadLanguage(string language)
        {
            using Stream stream = typeof(Localizer).Assembly.GetManifestResourceStream($"ZenbeTra.Localization.{language}.json");
            if (stream == null)
                return;
            _strings = JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }

        public string this[string key] => key != null && _strings.TryGetValue(key, out var value) ? value : key;

        // Keys that code names with nameof (a binding's source is the key's name).
        public string MenuStartAudio => this[nameof(MenuStartAudio)];
        public string MenuStopAudio => this[nameof(MenuStopAudio)];
        public string MenuAudioBidirectional => this[nameof(MenuAudioBidirectional)];
        public string MenuAudioBidirectionalStop => this[nameof(MenuAudioBidirectionalStop)];
    }
}
