using System.Collections.Generic;
using Centurion_v1._0.Centurion.App;
using Xunit;

namespace Centurion.Tests
{
    /// <summary>The JSON columns (history, chat, employees, orders) go in and out through JsonModule.</summary>
    public class JsonColumnsTests
    {
        [Fact]
        public void DictionaryColumnComesBackAsWritten()
        {
            var history = new Dictionary<string, string> { ["2026-12-14 10:00:00"] = "Zakázka vytvořena: \"Tisk\"" };
            Assert.Equal(history, JsonModule.DeserializeIntoDictionary(JsonModule.SerializeDictionary(history)));
        }
    }
}
