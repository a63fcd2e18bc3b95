/*
 * Checks how CHash and IHash records are built, read through typed getters, merged and turned into
 * Person objects by Transform. IHash's Transform also falls back to the current HttpContext, so
 * those tests call Web.Request first.
 */
using System;
using System.Web;
using Sollevex.Data;
using Xunit;

namespace Sollevex.Tests
{
    public class RecordTests
    {
        public class Person
        {
            public int Age;
            public long Big;
            public string Name;
            public DateTime Born;
            public bool Active;
            public double Score;
        }

        [Fact]
        public void CHashIsBuiltFromTextPairsAndFields()
        {
            // Only pairs with a non-empty key and exactly one '=' survive: b has none, c=x=y has
            // two and =3 has no key, leaving a and d.
            CHash Text = new CHash("a=1,b,c=x=y,=3,d=4");
            Assert.Equal(2, Text.Count);
            Assert.Equal("1", Text["a"]);
            Assert.Equal("4", Text["d"]);

            // Arguments are read as key/value pairs. (2, "skipped"), ("b", null) and the lone
            // "trailing" are dropped. Kept values keep their type, so a holds the int 1.
            CHash Pairs = new CHash("a", 1, 2, "skipped", "b", null, "c", "x", "trailing");
            Assert.Equal(2, Pairs.Count);
            Assert.Equal(1, Pairs["a"]);
            Assert.Equal("x", Pairs["c"]);

            // Name holds an empty string and is left out of the hash, while Age's 3 is stored.
            CHash Fields = new CHash(typeof(Person), new Person { Age = 3, Name = "" });
            Assert.Equal(3, Fields["Age"]);
            Assert.False(Fields.ContainsKey("Name"));
        }

        [Fact]
        public void CHashTypedReadsGiveDefaultsForMissingAndNullValues()
        {
            CHash Hash = new CHash("Age", "7", "Big", 9000000000L, "Active", "True", "Score", "1.5", "Born", "2020-01-02", "Empty", DBNull.Value);
            Assert.Equal(7, Hash.GetInt("Age"));
            Assert.Equal(9000000000L, Hash.GetLong("Big"));
            Assert.True(Hash.GetBool("Active"));
            Assert.Equal(1.5, Hash.GetDouble("Score"));
            Assert.Equal(new DateTime(2020, 1, 2), Hash.GetDateTime("Born"));
            // DBNull counts as null. A null or missing key gives 0, false, the empty string or the
            // given fallback.
            Assert.True(Hash.IsNull("Empty"));
            Assert.Equal(0, Hash.GetInt("Empty"));
            Assert.Equal(string.Empty, Hash.GetString("Missing"));
            Assert.Equal("none", Hash.GetString("Empty", "none"));
            Assert.False(Hash.GetBool("Missing"));
            // A missing DateTime reads as the current time, not DateTime.MinValue, so the check
            // allows a minute's drift.
            Assert.True((DateTime.Now - Hash.GetDateTime("Missing")).TotalMinutes < 1);
        }

        [Fact]
        public void CHashKeysMatchCaseOnlyWhereAsked()
        {
            CHash Hash = new CHash("Name=a");
            // true asks for a case-insensitive match. The result is the key as stored, or the
            // empty string when nothing matches.
            Assert.Equal("Name", Hash.ContainsKey("NAME", true));
            Assert.Equal(string.Empty, Hash.ContainsKey("NAME", false));
            // SetKey matches by exact case, so "name" becomes a second entry beside "Name".
            Hash.SetKey("Name", "b");
            Hash.SetKey("name", "c");
            Assert.Equal("b", Hash["Name"]);
            Assert.Equal("c", Hash["name"]);
        }

        [Fact]
        public void CHashCopiesByPrefixAndUnitesWithoutOverwriting()
        {
            CHash Source = new CHash("p_Name=a,p_Age=3,Other=x");
            CHash Target = new CHash("Age=1");
            // The p_ prefix is cut off and Target's Age of 1 is overwritten with "3". Other lacks
            // the prefix and is skipped.
            Source.CopyByPrefix("p_", ref Target);
            Assert.Equal("a", Target["Name"]);
            Assert.Equal("3", Target["Age"]);
            Assert.False(Target.ContainsKey("Other"));

            CHash Record = new CHash("Name=kept");
            // Only keys the record lacks are added, compared without case, so NAME neither
            // replaces Name nor adds a third entry.
            Record.UniteWith(new CHash("NAME=lost,Age=4"));
            Assert.Equal(2, Record.Count);
            Assert.Equal("kept", Record["Name"]);
            Assert.Equal("4", Record["Age"]);
        }

        [Fact]
        public void CHashTransformFillsTypedFieldsAndDefaultsTheMissing()
        {
            // Strings such as "5" and "2021-03-04" are parsed into the field types. Big has no key
            // and stays 0.
            Person Person = (Person)new CHash("Age", "5", "Name", "Ann", "Active", true, "Born", "2021-03-04", "Score", 2.5).Transform(typeof(Person));
            Assert.Equal(5, Person.Age);
            Assert.Equal("Ann", Person.Name);
            Assert.True(Person.Active);
            Assert.Equal(new DateTime(2021, 3, 4), Person.Born);
            Assert.Equal(0L, Person.Big);
            Assert.Equal(0, Person.Score);
        }

        [Fact]
        public void IHashTypedReadsGiveDefaults()
        {
            IHash Hash = new IHash();
            Hash["Age"] = "7";
            Hash["Big"] = 9000000000L;
            Hash["Score"] = "";
            Assert.Equal(7, Hash.GetInt("Age"));
            Assert.Equal(9000000000L, Hash.GetLong("Big"));
            Assert.Equal(0, Hash.GetDouble("Score"));
            Assert.Equal(string.Empty, Hash.GetString("Missing"));
            Assert.True((DateTime.Now - Hash.GetDateTime("Missing")).TotalMinutes < 1);
        }

        [Fact]
        public void IHashTransformReadsTheRecordThenTheRequestItems()
        {
            // Transform's fallback reads HttpContext.Current under the field name with a leading
            // underscore.
            HttpContext Context = Web.Request("");
            Context.Items["_Name"] = "item";
            Context.Items["_Age"] = 9;
            IHash Hash = new IHash();
            Hash["Age"] = "5";
            Person Person = (Person)Hash.Transform(typeof(Person));
            Assert.Equal(5, Person.Age);
            // Transform leaves a missing date at DateTime.MinValue, unlike GetDateTime.
            Assert.Equal(DateTime.MinValue, Person.Born);
            Hash.Clear();
            // With the record cleared, both fields come from the _Age and _Name items, Age taking
            // the int 9 as is.
            Person = (Person)Hash.Transform(typeof(Person));
            Assert.Equal(9, Person.Age);
            Assert.Equal("item", Person.Name);
        }

        [Fact]
        public void CHashCopyByPrefixWritesUnderTheTargetsOwnCasing()
        {
            // Name is matched to the existing lower-case key and overwrites it, leaving one entry.
            CHash Target = new CHash("name=old");
            new CHash("p_Name=new").CopyByPrefix("p_", ref Target);
            Assert.Single(Target);
            Assert.Equal("new", Target["name"]);
        }

        [Fact]
        public void IHashUniteWithMergesAnotherRecord()
        {
            IHash Record = new IHash();
            Record["Name"] = "kept";
            IHash Other = new IHash();
            Other["Name"] = "lost";
            Other["Age"] = 4;
            Record.UniteWith(Other);
            Assert.Equal("kept", Record["Name"]);
            Assert.Equal(4, Record["Age"]);
        }

        [Fact]
        public void IHashTransformReadsTheQueryUnderTheUnderscoreName()
        {
            // Age comes from the query's _Age. The query's Name lacks the underscore, and Name
            // takes the _Name item.
            HttpContext Context = Web.Request("_Age=5&Name=query");
            Context.Items["_Name"] = "item";
            Person Person = (Person)new IHash().Transform(typeof(Person));
            Assert.Equal(5, Person.Age);
            Assert.Equal("item", Person.Name);
        }
    }
}
