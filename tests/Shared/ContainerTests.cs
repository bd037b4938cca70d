/*
 * Unit tests for the shared containers and the vector type. CHash must keep two keys in one bucket
 * apart and let a newer entry of a key shadow the older one. CVector must shift elements on insert
 * and remove. A cloned CObjectMapObject must not share entries with its original, and vec3 must
 * give a right-handed cross product and a unit-length norm.
 */
using com.zenmetor.shared;
using Xunit;

namespace Tests.Shared
{
    public class ContainerTests
    {
        [Fact]
        public void HashKeepsCollidingKeysApart()
        {
            CHash hash = new CHash();
            hash.Init(10, 10, true);
            uint size = (uint)hash.GetTableSize();
            uint a = 5, b = 5 + size;   // same bucket
            hash.Insert(a, "A");
            hash.Insert(b, "B");

            string s = null;
            Assert.True(hash.Find(a, ref s));
            Assert.Equal("A", s);
            Assert.True(hash.Find(b, out string t));
            Assert.Equal("B", t);

            // Removing b must leave a findable, so removal takes only the matching key out of the
            // shared bucket.
            hash.Remove(b);
            Assert.False(hash.Find(b, out t));
            Assert.True(hash.Find(a, ref s));

            // The newest entry of a key shadows the older one until it is removed.
            hash.Insert(a, "A2");
            Assert.True(hash.Find(a, ref s));
            Assert.Equal("A2", s);
            // Removing a once drops only the newest entry, so the first "A" shows again.
            hash.Remove(a);
            Assert.True(hash.Find(a, ref s));
            Assert.Equal("A", s);
        }

        [Fact]
        public void VectorInsertAndRemoveShiftTheRest()
        {
            CVector<int> v = new CVector<int>();
            v.AddElement(1);
            v.AddElement(3);
            // Arguments are element then index: [1, 3] becomes [1, 2, 3], and inserting 0 at index
            // 0 gives [0, 1, 2, 3].
            v.InsertElementAt(2, 1);
            v.InsertElementAt(0, 0);
            Assert.Equal(new[] { 0, 1, 2, 3 }, v.GetArrayPtr());
            v.RemoveElementAt(1);
            Assert.Equal(new[] { 0, 2, 3 }, v.GetArrayPtr());
            Assert.Equal(2, v.IndexOf(3));
            // The search starts at index 2, where 3 sits, so the 2 at index 1 is not found.
            Assert.Equal(-1, v.IndexOf(2, 2));

            // ElementAt gives the stored element, so a struct changes in place.
            CVector<CRectangle> r = new CVector<CRectangle>();
            r.AddElement(new CRectangle(0, 0, 2, 2));
            r.ElementAt(0).Move(3, 4);
            Assert.Equal(3, r.ElementAt(0).m_x);
        }

        [Fact]
        public void ObjectMapKeepsEachKeyWithItsValueAfterTheClone()
        {
            CObjectMapObject original = new CObjectMapObject();
            original.addEntry(new CStrWChar("a"), new CObjectMapString(new CStrWChar("1")));
            CObjectMapObject copy = (CObjectMapObject)original.clone();
            // Each map then gets one entry the other lacks, which the asserts below check both
            // ways.
            copy.addEntry(new CStrWChar("b"), new CObjectMapString(new CStrWChar("2")));
            original.addEntry(new CStrWChar("c"), new CObjectMapString(new CStrWChar("3")));

            // Keys keep insertion order: "a" at 0, "c" at 1.
            Assert.Equal("c", original.getKeyAt(1).ToString());
            Assert.Equal("3", ((CObjectMapString)original.getEntry(new CStrWChar("c"))).get().ToString());
            Assert.Null(original.getEntry(new CStrWChar("b")));
            Assert.Equal("2", ((CObjectMapString)copy.getEntry(new CStrWChar("b"))).get().ToString());
            Assert.Null(copy.getEntry(new CStrWChar("c")));
        }

        [Fact]
        public void Vec3CrossIsRightHandedAndNormKeepsDirection()
        {
            vec3 z = new vec3(1, 0, 0).Cross(new vec3(0, 1, 0));
            Assert.Equal(new vec3(0, 0, 1), z);
            // (3, 0, 4) has length 5, so the norm is (0.6, 0, 0.8); the asserts compare to four
            // decimal places.
            vec3 n = new vec3(3, 0, 4).Norm();
            Assert.Equal(0.6f, n.x, 4);
            Assert.Equal(0.8f, n.z, 4);
            Assert.Equal(1f, n.Len(), 4);
        }
    }
}
