/*
 * Checks XML and binary round trips in Serializer, the type filtering of
 * BaseTypesSerializationBinder, and how DataTableConverter turns rows into bags, groups and
 * dictionaries. Table builds four columns (group id, group name, item id, item name), and the
 * converter calls pick them by index. Empty inputs are expected to give null rather than empty
 * results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;
using cz.ZentaVia.Core;
using cz.ZentaVia.Core.Extensions;
using Xunit;

namespace Backend.Tests.Core011
{
    /// <summary>
    /// Marked Serializable so it can go through SerializeBin.
    /// </summary>
    [Serializable]
    public class SerializedNote
    {
        public string Title { get; set; }
        public int Count { get; set; }
    }

    public class SerializerTests
    {
        /// <summary>
        /// Each row array must match the four columns in order; calling it with no rows gives a
        /// table with columns but no rows.
        /// </summary>
        static DataTable Table(params object[][] rows)
        {
            var t = new DataTable();
            t.Columns.Add("GroupID", typeof(int));
            t.Columns.Add("Group", typeof(string));
            t.Columns.Add("ID", typeof(int));
            t.Columns.Add("Name", typeof(string));
            foreach (var row in rows)
                t.Rows.Add(row);
            return t;
        }

        [Fact]
        public void XmlAndBinaryRoundTripsAndTableConversions()
        {
            string xml = Serializer.SerializeXml(new SerializedNote { Title = "Room 12", Count = 3 });
            // The XML root element carries the type name.
            Assert.StartsWith("<SerializedNote", xml);
            Assert.Equal("Room 12", Serializer.DeserializeXml<SerializedNote>(xml).Title);

            var data = Serializer.SerializeBin(new Dictionary<string, int> { { "a", 1 } });
            // The binder lets a Dictionary<string,int> through.
            Assert.Equal(1, Serializer.DeserializeBin<Dictionary<string, int>>(data, new BaseTypesSerializationBinder())["a"]);

            var t = Table(new object[] { 1, "Floor 1", 11, "A" }, new object[] { 1, "Floor 1", 12, "B" }, new object[] { 2, "Floor 2", 21, "C" });
            // Indexes 0–3 are group id, group name, item id and item name; the two group-1 rows
            // collapse into "Floor 1" holding A and B.
            var groups = DataTableConverter.ToIDNameBagGroups<IDNameBag>(t, 0, 1, 2, 3);
            Assert.Equal(new[] { "Floor 1", "Floor 2" }, Array.ConvertAll(groups, g => g.Name));
            Assert.Equal("B", groups[0].Items[1].Name);
            // Index 2 is the third row, whose ID column holds 21.
            Assert.Equal(21, DataTableConverter.ToIDNameBag(t, 2, 3)[2].ID);
            // The key comes from the ID column and the value from the Name column.
            Assert.Equal("C", DataTableConverter.ToDictionary<int, string>(t, 2, 3)[21]);

            var ds = new DataSet();
            ds.Tables.Add(t);
            ds.Tables.Add(Table());
            // The set holds one filled table and one empty table.
            Assert.False(ds.IsNullOrEmpty());
            Assert.False(ds.IsNullOrEmpty(eNullTableOptionCheck.All));
            // With One, a single empty table makes the whole set count as empty.
            Assert.True(ds.IsNullOrEmpty(eNullTableOptionCheck.One));
        }

        [Fact]
        public void BinaryBinderRefusesOtherTypesAndEmptyInputsGiveDefaults()
        {
            var data = Serializer.SerializeBin(new SerializedNote { Title = "x" });
            // A user type is outside what the binder allows, so deserializing it fails.
            Assert.Throws<SerializationException>(() => Serializer.DeserializeBin<SerializedNote>(data, new BaseTypesSerializationBinder()));
            // Empty bytes, an empty XML string and a table without rows all give null.
            Assert.Null(Serializer.DeserializeBin<SerializedNote>(new byte[0], new BaseTypesSerializationBinder()));
            Assert.Null(Serializer.DeserializeXml<SerializedNote>(""));
            Assert.Null(DataTableConverter.ToDictionary<int, string>(Table(), 2, 3));
        }

        [Fact]
        public void GroupsFollowRowOrderAndNullGroupIds()
        {
            var t = Table(new object[] { DBNull.Value, "None", 1, "A" }, new object[] { DBNull.Value, "None", 2, "B" },
                new object[] { 5, "Five", 3, "C" }, new object[] { DBNull.Value, "None", 4, "D" });
            // Groups follow runs of rows: A and B (null id), then C (5), then D (null again)
            // starts a third group, giving counts 2, 1, 1.
            var groups = DataTableConverter.ToItemGroups(t, 0, 1, row => (int)row[2]);
            Assert.Equal(new[] { 2, 1, 1 }, Array.ConvertAll(groups, g => g.Items.Count));
        }
    }
}
