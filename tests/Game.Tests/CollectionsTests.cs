using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CollectionsTests : GameTest
    {
        // What Unity's serializer does with such a field: before saving the entries go into the arrays, the
        // object is written and read back, and after loading the entries are rebuilt from the arrays.
        private static T Saved<T>(T value, System.Action<T> before, System.Action<T> after)
        {
            before(value);
            T loaded = JsonUtility.FromJson<T>(JsonUtility.ToJson(value));
            after(loaded);
            return loaded;
        }

        [Fact]
        public void SerializableCollectionsHoldAndRoundTripTheirValues()
        {
            StringColorArrayDictionary palettes = new StringColorArrayDictionary();
            palettes["rings"] = new[] { Color.red, Color.green };
            palettes["empty"] = new Color[0];
            StringColorArrayDictionary palettesBack = Saved(palettes, d => d.OnBeforeSerialize(), d => d.OnAfterDeserialize());
            Assert.Equal(2, palettesBack.Count);
            Assert.Equal(new[] { Color.red, Color.green }, palettesBack["rings"]);
            Assert.Empty(palettesBack["empty"]);

            StringHashSet names = new StringHashSet { "alpha", "bravo" };
            StringHashSet namesBack = Saved(names, s => s.OnBeforeSerialize(), s => s.OnAfterDeserialize());
            Assert.True(namesBack.SetEquals(new[] { "alpha", "bravo" }));

            // Scene references do not go through text: the entries come back from the stored arrays.
            GameObject marker = new GameObject("marker");
            QuaternionMyClassDictionary links = new QuaternionMyClassDictionary();
            links["marker"] = new MyClass { i = marker, str = marker.transform };
            links.OnBeforeSerialize();
            links.Clear();
            links.OnAfterDeserialize();
            Assert.Same(marker, links["marker"].i);
            Assert.Same(marker.transform, links["marker"].str);
            AssertNoErrors();
        }
    }
}
