/*
 * The first fact takes metadata through every step. CreateMetadata gives a system part and a
 * custom part, GenerateXmlContent turns them into file text, GetXmlData reads both parts back from
 * the file, and ReadMetadata splits them into fields and a dictionary. The second fact feeds date
 * text to ReadMetadata directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Telvovio.WsDms.Common.Tests
{
    public class MetadataXmlFileTests
    {
        [Fact]
        public void WrittenFileReadsBackEveryValue()
        {
            var created = new DateTime(2020, 3, 5, 14, 7, 33);
            // The custom values hold non-ASCII letters, a space in a key and a '<', and the title
            // holds an '&'; all of them are expected back unchanged.
            var custom = new Dictionary<string, string> { { "project", "Alfa" }, { "owner", "Nováková" }, { "due date", "1 < 2" } };
            string sys, cust;
            GMetadataXmlFile.CreateMetadata("doc.pdf", "smlouvy", "Smlouva & dodatek", "DMS-1", "all", created, created.AddDays(1),
                                            "N", "T42", created.AddYears(1), custom, out sys, out cust);
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, GMetadataXmlFile.GenerateXmlContent(sys, cust));
                string fileSys, fileCust;
                Assert.True(GMetadataXmlFile.GetXmlData(file, out fileSys, out fileCust));

                string name, category, title, dmstitle, sharedfor, cripted, ticket;
                DateTime c, m, p;
                Dictionary<string, string> readCustom;
                GMetadataXmlFile.ReadMetadata(fileSys, fileCust, out name, out category, out title, out dmstitle, out sharedfor,
                                              out c, out m, out cripted, out ticket, out p, out readCustom);

                Assert.Equal(new[] { "doc.pdf", "smlouvy", "Smlouva & dodatek", "DMS-1", "all", "N", "T42" },
                             new[] { name, category, title, dmstitle, sharedfor, cripted, ticket });
                // Dates come back only to the minute: the created time 14:07:33 reads as 14:07:00,
                // and the other two dates keep that time one day and one year later.
                Assert.Equal(new DateTime(2020, 3, 5, 14, 7, 0), c);
                Assert.Equal(new DateTime(2020, 3, 6, 14, 7, 0), m);
                Assert.Equal(new DateTime(2021, 3, 5, 14, 7, 0), p);
                Assert.Equal(custom, readCustom);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void DateNotInFormatReadsAsMinValue()
        {
            string name, category, title, dmstitle, sharedfor, cripted, ticket;
            DateTime c, m, p;
            Dictionary<string, string> custom;
            // The created text is not in the form the reader takes, so it is expected as MinValue.
            // The modified text, given as year-month-day, a colon and the time, reads as 14:07 on
            // that day. The empty custom part gives an empty dictionary.
            GMetadataXmlFile.ReadMetadata("<created>5.3.2020 14:07</created><modified>2020-03-05:14:07</modified>", "",
                                          out name, out category, out title, out dmstitle, out sharedfor,
                                          out c, out m, out cripted, out ticket, out p, out custom);

            Assert.Equal(DateTime.MinValue, c);
            Assert.Equal(new DateTime(2020, 3, 5, 14, 7, 0), m);
            Assert.Empty(custom);
        }
    }
}
