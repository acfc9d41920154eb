/*
 * Exercises the library types one job at a time: NMs and messages, subscriptions, both record
 * stores, the codec and compaction, a client device with its peer, tables and the tokenizer, and
 * the logger and trace. Every test writes its files under one shared directory, `sDir`, with names
 * that start with `lib_`. Failures are checked by the error code that `Err` pulls from the thrown
 * `OMException`. Tests that change process-wide state save it first and restore it in `finally`.
 * That state is the shared verse, the logger and its environment variables, and the trace limits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using com.prideren.omne.om;
using Xunit;

namespace OmneVerse.Tests
{
  /// <summary> the library jobs: messages, subscriptions, message store, codec and compaction, tables, logger and trace</summary>
  [Collection("verse")]
  public class LibraryTests
  {
    /// <summary>
    /// Created once with the class. `CreateDirectory` returns the existing directory when it is
    /// already there, so a rerun reuses and overwrites the same files.
    /// </summary>
    private static readonly string sDir = Directory.CreateDirectory(Path.Combine(Harness.sTmp, "lib")).FullName;

    /// <summary>
    /// Wraps the UTF-8 bytes of a text in a buffer; store records and codec inputs are built this
    /// way.
    /// </summary>
    private static OMByteBuffer Buf(string sText)
    {
      return new OMByteBuffer(Encoding.UTF8.GetBytes(sText));
    }

    /// <summary> the last error of what oCall throws</summary>
    private static int Err(Action oCall)
    {
      // `ThrowsAny` also accepts types derived from `OMException` and fails the test when nothing
      // is thrown. Tests that need the first code of the error instead call `OMgetFirstError`
      // themselves.
      return Assert.ThrowsAny<OMException>(oCall).OMgetLastError();
    }

    /// <summary> the items of every field of an NM, by field id</summary>
    private static string Fields(OMNM oNM)
    {
      // Sorting by field id makes the text independent of the order the NM keeps its fields in.
      // Items are joined with `|` and fields with a space, and an empty field prints as `id=`. For
      // example, `6000 2 abc 'd e'` gives `6000=abc|d e`.
      return string.Join(" ", oNM.OMgetFieldList().Cast<int>().OrderBy(i => i)
        .Select(i => i + "=" + string.Join("|", oNM.OMgetFieldItems(i).Cast<OMField>().Select(f => f.OMgetDataString()))));
    }

    // ---- messages ----

    [Fact]
    public void NmFieldsItemsTextFormAndSeveralNmsInOneMessage()
    {
      // The text form is an id, a count, then that many items; quotes keep `d e` as one item, and
      // a count of 0 makes a field with no items.
      OMNM oNM = new OMNM("6000 2 abc 'd e' 7000 1 jack 8000 0");
      Assert.Equal("6000=abc|d e 7000=jack 8000=", Fields(oNM));
      // Field 9000 holds raw bytes. Item 0 of 6000 becomes `xyz`, and deleting item 1 returns the
      // removed `d e`.
      oNM.OMaddData(9000, new byte[] { 1, 2, 3 });
      oNM.OMreplaceData(6000, 0, new OMField(6000, "xyz"));
      Assert.Equal("d e", oNM.OMdeleteData(6000, 1).OMgetDataString());
      oNM.OMdeleteField(7000);
      // After 7000 is gone, 6000, 8000 and 9000 remain.
      Assert.Equal(3, oNM.OMgetNumberOfFields());
      OMNM oMerged = oNM.OMcopy();
      oMerged.OMmerge(new OMNM("6000 2 p q"));
      Assert.Equal("6000=p|q 8000= 9000=\u0001\u0002\u0003", Fields(oMerged));

      // The written message is exactly as long as the NM reported before writing.
      OMMessage oMsg = oNM.OMwriteMsg();
      Assert.Equal(oNM.OMgetCurMsgLen(), oMsg.OMgetMsgLen());
      // Appending puts a second NM after the first in one message. Reading yields the first,
      // `OMnext` moves to the second, and it returns false past the last.
      oMsg.OMappendMsg(new OMNM("20008 1 second").OMwriteMsg());
      OMNM oRead = new OMNM(oMsg);
      Assert.Equal("6000=xyz 8000= 9000=\u0001\u0002\u0003", Fields(oRead));
      Assert.True(oRead.OMnext());
      Assert.Equal("20008=second", Fields(oRead));
      Assert.False(oRead.OMnext());

      // Sequential access is switched on after fields exist, and the written form must still list
      // them ahead of the one added later.
      OMNM oSeq = new OMNM("6000 1 a 7000 1 b");
      oSeq.OMenableSeqAccess(true);                        // the fields it held before are in the sequence too
      oSeq.OMaddData(8000, "c");
      Assert.Equal("6000=a 7000=b 8000=c", Fields(new OMNM(oSeq.OMwriteMsg())));
    }

    [Fact]
    public void NmRejectsTruncatedCorruptAndMalformedInput()
    {
      // Seventeen bytes of the written form serve as a valid base for the corruptions below.
      byte[] ayNM = new OMNM("6000 1 hello").OMwriteMsg().OMgetData().Take(17).ToArray();
      // Each cut must be refused with 6 rather than yield a partial NM.
      foreach (int iCut in new[] { 1, 4, 8, ayNM.Length - 2 })    // in the id, the count, a field header, the data
        Assert.Equal(6, Err(() => new OMNM(new OMMessage(ayNM.Take(iCut).ToArray()))));
      foreach (int iByte in new[] { 0, 5 })                      // not "BB"; a count of 2 over one field
      {
        // The clone keeps `ayNM` intact for the deleted-field case after this loop.
        byte[] ayBad = (byte[])ayNM.Clone();
        ayBad[iByte] = 2;
        Assert.Equal(6, Err(() => new OMNM(new OMMessage(ayBad))));
      }
      // With the count at byte 5 raised to 2, the appended field becomes the second field. The
      // parsed NM hides it, but it still counts among the deleted fields.
      byte[] ayDel = ayNM.Concat(new byte[] { 0xff, 0xff, 0, 0, 0, 1, (byte)'z' }).ToArray();
      ayDel[5] = 2;                                              // a field with id 65535 is a deleted one
      OMNM oDel = new OMNM(new OMMessage(ayDel));
      Assert.Equal("6000=hello", Fields(oDel));
      Assert.Equal(1, oDel.OMgetNumberOfDelFields());

      // The texts are, in order: a count larger than the items given, a non-numeric id, a negative
      // count, and an id with no count. All are refused with 6.
      foreach (string sText in new[] { "6000 2 abc", "x 1 a", "6000 -1", "6000" })
        Assert.Equal(6, Err(() => new OMNM(sText)));
      // An item index past the end gives 1012, and a missing field gives 7. An id above 65535 has
      // 6 as its first error. `OMgetDataString` on a missing field returns null instead of
      // throwing.
      Assert.Equal(1012, Err(() => oDel.OMgetData(6000, 1)));
      Assert.Equal(7, Err(() => oDel.OMdeleteField(7000)));
      Assert.Equal(6, Assert.ThrowsAny<OMException>(() => oDel.OMaddData(70000, "x")).OMgetFirstError());
      Assert.Null(oDel.OMgetDataString(7000, 0));
    }

    [Fact]
    public void Nm2WritesWhatWasParsedAddedAndDeleted()
    {
      // The first NM's length is kept so that only its bytes are compared once a second NM is
      // appended.
      OMMessage oMsg = new OMNM("6000 1 a 7000 1 b").OMwriteMsg();
      int iFirstLen = oMsg.OMgetMsgLen();
      oMsg.OMappendMsg(new OMNM("8000 1 c").OMwriteMsg());
      OMNM2 oNM = new OMNM2(oMsg);
      // Before any edit, `OMNM2` writes the parsed NM back byte for byte.
      Assert.Equal(oMsg.OMgetData().Take(iFirstLen), oNM.OMwriteMsg().OMgetData().Take(iFirstLen));
      // The add, replace and delete must all show in the written form. The delete returns the
      // original `a`, leaving `a2` as the only item of 6000.
      oNM.OMaddData(6000, "a2");
      oNM.OMreplaceData(7000, 0, new OMField(7000, "b2"));
      Assert.Equal("a", oNM.OMdeleteData(6000, 0).OMgetDataString());
      Assert.Equal("6000=a2 7000=b2", Fields(new OMNM(oNM.OMwriteMsg())));
      oNM.OMaddField(9000);
      Assert.Equal("6000=a2 7000=b2 9000=", Fields(new OMNM(oNM.OMwriteMsg())));
      // `OMnext` moves to the second NM of the same message, and the write then gives that NM
      // alone.
      Assert.True(oNM.OMnext());
      Assert.Equal("8000=c", Fields(new OMNM(oNM.OMwriteMsg())));

      // An `OMNM2` built from nothing writes just the fields added to it.
      OMNM2 oNew = new OMNM2();
      oNew.OMaddField(7000);
      Assert.Equal("7000=", Fields(new OMNM(oNew.OMwriteMsg())));
      oNew.OMaddData(6000, new string('x', 600));               // past the extra space: rebuilt
      // Deleting a field after the rebuild must still take effect, so the read gives 7 and the
      // write leaves out 7000.
      oNew.OMdeleteField(7000);
      Assert.Equal(7, Err(() => oNew.OMgetData(7000, 0)));
      Assert.Equal("6000=" + new string('x', 600), Fields(new OMNM(oNew.OMwriteMsg())));
    }

    [Fact]
    public void ListByteBufferAndFieldKeepTheirItems()
    {
      // One key holds several items: `k` gets `a` and `c`, and `j` gets `z`.
      OMList oList = new OMList();
      foreach (string s in new[] { "k a", "k c", "j z" }) oList.OMadd(s.Split(' ')[0], s.Split(' ')[1]);
      // Inserting at index 1 makes `k` hold `a`, `b`, `c`. Removing by value returns `c`, and
      // removing index 0 then returns `a`, so only `b` stays under `k`.
      oList.OMaddAt("k", "b", 1);
      Assert.Equal("c", oList.OMremove("k", (object)"c"));
      Assert.Equal("a", oList.OMremove("k", 0));
      List<object> oItems = new List<object>();
      // The walk goes over the items of every key until null. It is sorted because the order
      // across keys is not asserted.
      for (object o = oList.OMgetFirstItem(); o != null; o = oList.OMgetNextItem()) oItems.Add(o);
      Assert.Equal(new[] { "b", "z" }, oItems.Cast<string>().OrderBy(s => s));
      oList.OMremoveKey("j");
      // A key removed once is gone, so removing it again gives 7.
      Assert.Equal(7, Err(() => oList.OMremoveKey("j")));

      // The buffer starts with room for 2 bytes and grows as `ab` and `cde` are appended. The
      // slice at offset 2, length 1 adds `g`.
      OMByteBuffer oBuf = new OMByteBuffer(2);
      oBuf.OMappend("ab");
      oBuf.OMappend("cde");
      oBuf.OMappend(new byte[] { (byte)'x', (byte)'f', (byte)'g' }, 2, 1);
      Assert.Equal("abcdefg", oBuf.OMgetDataString());
      // A current length past the physical length is refused, as is a slice that reaches past its
      // 2-byte source array.
      Assert.Equal(6, Err(() => oBuf.OMsetCurLen(oBuf.OMgetPhysLen() + 1)));
      Assert.Equal(6, Err(() => oBuf.OMappend(new byte[2], 2, 1)));

      // The field takes bytes 1 to 2 of `xhi`, that is `hi`. Equality and hash code go by id and
      // data, not by the array behind them.
      OMField oField = new OMField(6000, new OMByteBuffer(Encoding.UTF8.GetBytes("xhi"), 1, 2));
      Assert.Equal(new OMField(6000, "hi"), oField);                // what subscriptions and compaction key on
      Assert.Equal(new OMField(6000, "hi").GetHashCode(), oField.GetHashCode());
      // Field ids go up to 65535, so 65536 is refused with 6.
      Assert.Equal(6, Err(() => oField.OMsetFieldId(65536)));
    }

    // ---- subscriptions ----

    private static string Match(dynamic oSubs, string sNM)
    {
      // `dynamic` lets one helper call `OMmatch` on either subscription class. The matched objects
      // are sorted because their order is not asserted.
      IList oList = oSubs.OMmatch(new OMNM(sNM));
      return string.Join(" ", oList.Cast<string>().OrderBy(s => s));
    }

    [Fact]
    public void SubscriptionsMatchFieldSetsWithValuesAndWildcards()
    {
      // A needs 6000=`x`. B needs any 6001 plus 6000=`x`; a field built without data acts as a
      // wildcard. C needs 6002=`y`.
      OMField[] aoA = { new OMField(6000, "x") }, aoB = { new OMField(6001), new OMField(6000, "x") }, aoC = { new OMField(6002, "y") };
      // The same assertions must hold for both subscription classes.
      foreach (dynamic oSubs in new object[] { new OMSubscriptions(), new OMSubscriptionsOld() })
      {
        oSubs.OMadd(aoA, "A");
        oSubs.OMadd(aoB, "B");
        oSubs.OMadd(aoC, "C");
        // `OMfind` matches the exact field set in any order, so 6000 and 6001 give B, while 6001
        // alone gives nothing.
        Assert.Equal("B", oSubs.OMfind(new[] { new OMField(6000, "x"), new OMField(6001) }));
        Assert.Null(oSubs.OMfind(new[] { new OMField(6001) }));
        // By default a field set may be subscribed once; adding it again gives 8.
        Assert.Equal(8, Err(() => oSubs.OMadd(aoA, "again")));
        // A subscription matches when each of its fields is in the NM with an equal value, or any
        // value for a wildcard. Extra NM fields do not matter. So 6002=`z` misses C, and 6000=`w`
        // misses A and B.
        Assert.Equal("A B", Match(oSubs, "6000 1 x 6001 1 any"));
        Assert.Equal("A", Match(oSubs, "6000 1 x 6002 1 z"));
        Assert.Equal("C", Match(oSubs, "6001 0 6002 1 y 6000 1 w"));
        Assert.Equal("", Match(oSubs, "6003 1 x"));
        // Removing returns the stored object, and a second removal gives 7. B keeps matching after
        // A is removed.
        Assert.Equal("A", oSubs.OMremove(aoA));
        Assert.Equal(7, Err(() => oSubs.OMremove(aoA)));
        Assert.Equal("B", Match(oSubs, "6000 1 x 6001 1 any"));
      }

      OMSubscriptionsOld oOld = new OMSubscriptionsOld();
      // With unique mode off, the same field set can carry two objects, and both match.
      oOld.OMsetUniqueMode(false);
      oOld.OMadd(aoA, "A1");
      oOld.OMadd(aoA, "A2");
      oOld.OMadd(aoC, "C");
      Assert.Equal("A1 A2", Match(oOld, "6000 1 x"));
      // Single mode returns one match, `A1` here, even though A1, A2 and C all match. The later
      // removal of `aoA` returns `A2`.
      oOld.OMsetSingleMode(true);
      Assert.Equal("A1", Match(oOld, "6000 1 x 6002 1 y"));
      Assert.Equal("A2", oOld.OMremove(aoA));
    }

    // ---- message store ----

    private static string Records(OMMsgStore oStore)
    {
      List<string> oRecs = new List<string>();
      // Walks the records from first to next until null, writing each as `number=data`. The test
      // relies on the ascending record order it asserts.
      for (OMMsgStoreEntry o = oStore.OMgetFirstRec(); o != null; o = oStore.OMgetNextRec())
        oRecs.Add(o.OMgetRecNum() + "=" + o.OMgetBuf().OMgetDataString());
      return string.Join(" ", oRecs);
    }

    [Fact]
    public void MsgStorePutsGetsDeletesIteratesAndRecreates()
    {
      string sData = Path.Combine(sDir, "lib_store.d");
      OMMsgStore oStore = new OMMsgStore(sDir, "lib_store", OMMsgStoreTypes.READ_WRITE, false);
      // Writing record 0 twice keeps the last data. Records never written, 1 and 9, come back as
      // empty buffers rather than errors.
      oStore.OMputRec(0, Buf("zero"));
      oStore.OMputRec(2, Buf("two"));
      oStore.OMputRec(0, Buf("zero again"));
      oStore.OMputRec(4, Buf("four"));
      Assert.Equal("zero again", oStore.OMgetRec(0).OMgetDataString());
      Assert.Equal(0, oStore.OMgetRec(1).OMgetCurLen());
      Assert.Equal(0, oStore.OMgetRec(9).OMgetCurLen());
      Assert.Equal("0=zero again 2=two 4=four", Records(oStore));
      // `OMdelRec` returns true when it deleted a record and false when none was there.
      Assert.True(oStore.OMdelRec(2));
      Assert.False(oStore.OMdelRec(2));
      // Recreating the data file drops the space of the deleted and overwritten records, so the
      // file must end smaller.
      long lBefore = new FileInfo(sData).Length;
      oStore.OMrecreateData();
      GC.Collect();                                    // the temporary store it was made in is gone
      GC.WaitForPendingFinalizers();
      Assert.True(new FileInfo(sData).Length < lBefore);
      // The store stays usable after recreation, and new records join the kept ones.
      oStore.OMputRec(5, Buf("five"));
      Assert.Equal("0=zero again 4=four 5=five", Records(oStore));
      // An existing `lib_taken.d` blocks the rename with 1001.
      File.WriteAllText(Path.Combine(sDir, "lib_taken.d"), "");
      Assert.Equal(1001, Err(() => oStore.OMrename("lib_taken")));
      Assert.Equal("four", oStore.OMgetRec(4).OMgetDataString());   // a failed rename leaves the store open
      oStore.OMclose();

      // With the index file gone, opening without the rebuild flag fails with first error 10. With
      // the flag set, the index is rebuilt from the data file and gives the same records.
      File.Delete(Path.Combine(sDir, "lib_store.i"));
      Assert.Equal(10, Assert.ThrowsAny<OMException>(() => new OMMsgStore(sDir, "lib_store", OMMsgStoreTypes.READ_WRITE, false)).OMgetFirstError());
      oStore = new OMMsgStore(sDir, "lib_store", OMMsgStoreTypes.READ_WRITE, true);
      Assert.Equal("0=zero again 4=four 5=five", Records(oStore));
      oStore.OMclose();
      // A read-only store serves reads but refuses writes with 6.
      OMMsgStore oRead = new OMMsgStore(sDir, "lib_store", OMMsgStoreTypes.READ_ONLY, false);
      Assert.Equal("four", oRead.OMgetRec(4).OMgetDataString());
      Assert.Equal(6, Err(() => oRead.OMputRec(6, Buf("six"))));
      oRead.OMclose();

      // Cutting 3 bytes off the data file leaves a partial record, and the rebuild fails with
      // first error 1014.
      using (FileStream oFile = new FileStream(sData, FileMode.Open)) oFile.SetLength(oFile.Length - 3);
      Assert.Equal(1014, Assert.ThrowsAny<OMException>(() => new OMMsgStore(sDir, "lib_store", OMMsgStoreTypes.READ_WRITE, true)).OMgetFirstError());
    }

    [Fact]
    public void StoreKeepsFixedLengthRecordsByOpenType()
    {
      string sFile = Path.Combine(sDir, "lib_fixed");
      // Each record is exactly 4 bytes long.
      OMStore oStore = new OMStore(sDir, "lib_fixed", OMPrimal.RW, 4);
      oStore.OMputRec(0, Buf("abcd"));
      // Writing record 3 makes the count 4, and the unwritten records 1 and 2 read back as zero
      // bytes.
      oStore.OMputRec(3, Buf("wxyz"));
      Assert.Equal(4, oStore.OMgetNumRecs());
      Assert.Equal("wxyz", oStore.OMgetRec(3).OMgetDataString());
      Assert.Equal(new byte[4], oStore.OMgetRec(1).OMgetData().Take(4));
      // Reading past the last record gives 7. Writing a record of any other length than 4 gives 6.
      Assert.Equal(7, Err(() => oStore.OMgetRec(4)));
      Assert.Equal(6, Err(() => oStore.OMputRec(1, Buf("abc"))));
      File.WriteAllText(Path.Combine(sDir, "lib_fixed_taken"), "");
      // Only the store's state after the failed rename is checked here, not its error code.
      Err(() => oStore.OMrename("lib_fixed_taken"));
      Assert.Equal("wxyz", oStore.OMgetRec(3).OMgetDataString());   // a failed rename leaves the store open
      oStore.OMclose();

      // Opened with `RD`, the store refuses both writes and reset with 6.
      OMStore oRead = new OMStore(sDir, "lib_fixed", OMPrimal.RD, 4);
      Assert.Equal("abcd", oRead.OMgetRec(0).OMgetDataString());
      Assert.Equal(6, Err(() => oRead.OMputRec(0, Buf("dcba"))));
      Assert.Equal(6, Err(() => oRead.OMreset()));
      oRead.OMclose();

      // Opened with `RC`, reads are refused until `OMreset`. The reset leaves no records and an
      // empty file, and `OMdelete` removes the file.
      OMStore oRecreate = new OMStore(sDir, "lib_fixed", OMPrimal.RC, 4);
      Assert.Equal(6, Err(() => oRecreate.OMgetRec(0)));
      oRecreate.OMreset();
      Assert.Equal(0, oRecreate.OMgetNumRecs());
      Assert.Equal(0, new FileInfo(sFile).Length);
      oRecreate.OMdelete();
      Assert.False(File.Exists(sFile));

      // Six bytes is no whole number of 4-byte records, so opening the file is refused.
      File.WriteAllBytes(sFile, new byte[6]);
      Assert.Equal(6, Err(() => new OMStore(sDir, "lib_fixed", OMPrimal.RW, 4)));
    }

    // ---- codec and compaction ----

    [Fact]
    public void CodecDecodesWithItsPassphraseOnly()
    {
      string sClear = "The quick brown fox jumps over the lazy dog; " + new string('z', 70) + " end.";
      // Both algorithms are run through the same checks.
      foreach (int iAlgorithm in new[] { 1, 2 })
      {
        OMByteBuffer oCode = new OMByteBuffer(), oBack = new OMByteBuffer(), oWrong = new OMByteBuffer();
        new OMCodec("lib passphrase", iAlgorithm, 3).OMencode(Buf(sClear), oCode);
        // The output starts with a fixed six-byte header whose last byte is the algorithm number.
        Assert.Equal(new byte[] { 0xc0, 0xde, 0xed, 0x0c, 0, (byte)iAlgorithm }, oCode.OMgetData().Take(6));
        Assert.DoesNotContain("quick", Encoding.UTF8.GetString(oCode.OMgetData(), 0, oCode.OMgetCurLen()));
        // The decoder is built without an algorithm and takes it from the header.
        new OMCodec("lib passphrase", 3).OMdecode(oCode, oBack);
        Assert.Equal(sClear, oBack.OMgetDataString());
        // A passphrase one letter off decodes without an error but gives other text.
        new OMCodec("lib passphrasf", 3).OMdecode(oCode, oWrong);
        Assert.NotEqual(sClear, oWrong.OMgetDataString());

        OMByteBuffer oForced = new OMByteBuffer(), oForcedBack = new OMByteBuffer();
        // The encoder is built for the other algorithm (3 − 1 = 2, 3 − 2 = 1). The last argument
        // of `OMencode` overrides that choice.
        new OMCodec("lib passphrase", 3 - iAlgorithm, 3).OMencode(Buf(sClear), oForced, iAlgorithm);
        new OMCodec("lib passphrase", 3).OMdecode(oForced, oForcedBack);   // the header names the forced algorithm
        Assert.Equal(sClear, oForcedBack.OMgetDataString());
      }

      OMCodec oEncoder = new OMCodec("lib stream key"), oDecoder = new OMCodec("lib stream key");
      for (int i = 0; i < 5; i++)                          // stream mode: the key runs on from chunk to chunk
      {
        OMByteBuffer oCode = new OMByteBuffer(), oBack = new OMByteBuffer();
        // The chunks differ in length, for example `chunk 4` followed by 28 dots. Each must be
        // decoded by the decoder's running state in the same order.
        oEncoder.OMencode(Buf("chunk " + i + new string('.', 7 * i)), oCode);
        oDecoder.OMdecode(oCode, oBack);
        Assert.Equal("chunk " + i + new string('.', 7 * i), oBack.OMgetDataString());
      }

      // A too-short passphrase is refused, as are input without the header and input shorter than
      // the header.
      Assert.Equal(6, Err(() => new OMCodec("short")));
      Assert.Equal(6, Err(() => new OMCodec("lib passphrase", 3).OMdecode(Buf("not a coded file"), new OMByteBuffer())));
      Assert.Equal(6, Err(() => new OMCodec("lib passphrase", 3).OMdecode(Buf("c0de"), new OMByteBuffer())));
    }

    [Fact]
    public void CompactPacksNmsThatUnpackAlike()
    {
      List<OMNM> oNMs = new List<OMNM>();
      for (int i = 0; i < 12; i++)
      {
        // All twelve NMs share 6000 and 6002. Field 6001 cycles through `v0`, `v1`, `v2`, and NM 4
        // also carries 300 fields, 7000 to 7299.
        OMNM oNM = new OMNM("6000 1 same 6001 1 v" + (i % 3) + " 6002 0");
        if (i == 4) for (int k = 0; k < 300; k++) oNM.OMaddData(7000 + k, "x" + k);
        oNMs.Add(oNM);
      }
      // Runs with the default trim frequency and with 2.
      foreach (int iTrim in new[] { OMCompact.TRIM_FREQUENCY, 2 })
      {
        // Packer and unpacker are built alike. `oCut` gets only a cut-down copy of the packed
        // data.
        OMCompact oPacker = new OMCompact(97, iTrim), oUnpacker = new OMCompact(97, iTrim), oCut = new OMCompact(97, iTrim);
        OMByteBuffer oPacked = new OMByteBuffer();
        List<int> oLens = new List<int>();
        foreach (OMNM oNM in oNMs)
        {
          // Records how many bytes each NM adds to the packed buffer.
          int iFrom = oPacked.OMgetCurLen();
          oPacker.OMpack(oNM, oPacked);
          oLens.Add(oPacked.OMgetCurLen() - iFrom);
        }
        if (iTrim != 2) Assert.True(oLens[5] < oLens[0] / 2, string.Join(",", oLens));   // known fields cost an index only
        // Unpacking reuses one NM and must give back each original, in order, then false at the
        // end.
        oUnpacker.OMsetPackedData(oPacked);
        OMNM oRead = new OMNM();
        foreach (OMNM oNM in oNMs)
        {
          Assert.True(oUnpacker.OMunpack(oRead));
          Assert.Equal(Fields(oNM), Fields(oRead));
        }
        Assert.False(oUnpacker.OMunpack(oRead));
        // Two bytes short of the first packed NM is not enough to unpack it, which gives 7.
        oCut.OMsetPackedData(new OMByteBuffer(oPacked.OMgetData(), 0, oLens[0] - 2));
        Assert.Equal(7, Err(() => oCut.OMunpack(new OMNM())));
      }
    }

    /// <summary> a verse client device with encoding 2 or 3 and its peer; the connector's server streams take no
    /// encoding (OMServerStream never calls initEncoding), so the peer is a stream of the test</summary>
    [Theory]
    [InlineData(OMStream.DFL_ENCODING)]
    [InlineData(OMStream.LOC_DFL_ENCODING)]
    public async Task ClientDeviceTalksItsEncodingToItsPeer(int iEncoding)
    {
      // The listener takes port 0, so the system picks a free port. The device is added with that
      // port and the encoding under test as its last argument.
      OMNEVerse oVerse = Harness.Verse;
      string sName = "lib_enc" + iEncoding;
      TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
      oListener.Start();
      oVerse.OMaddClient(sName, "127.0.0.1:" + ((IPEndPoint)oListener.LocalEndpoint).Port, null,
                         OMNEVerse.PAGES_ENC_NAME, OMNEVerse.CALLBACKS_ENC_NAME, OMNEVerse.ADMIN_CALLBACK,
                         null, null, null, OMNEVerse.RECOVER_FREQUENCY, null, iEncoding);
      // The accept runs on its own task because `OMopenClient` blocks on the handshake that this
      // peer must answer.
      Task<OMClientStream> oAccept = Task.Run(() =>
      {
        Socket oSocket = oListener.AcceptSocket();
        // A 5-second receive timeout makes a stuck handshake fail the test instead of hanging it.
        oSocket.ReceiveTimeout = 5000;
        OMClientStream oStream = new OMClientStream(oSocket, "lib_peer", iEncoding);
        bool bLoc = iEncoding == OMStream.LOC_DFL_ENCODING;     // the handshake of encoding 3 is zlib only
        // The device's first message starts with `RU`, and the peer answers it with a positive
        // auth response.
        Assert.StartsWith("RU", (bLoc ? oStream.getMsgNoLoc() : oStream.OMgetMessage()).OMgetBuffer().OMgetDataString());
        if (bLoc) oStream.putMsgNoLoc(OMMisc.OMcreateAuthResponse(true)); else oStream.OMputMessage(OMMisc.OMcreateAuthResponse(true));
        return oStream;
      });
      try
      {
        oVerse.OMopenClient(sName);
        oVerse.OMenableInput(sName);
        oVerse.OMenableOutput(sName);
        OMClientStream oPeer = await oAccept;
        // A 3000-byte value makes the message large.
        oVerse.OMsendMessage(sName, new OMNM("6000 1 from_the_verse 6001 1 " + new string('v', 3000)).OMwriteMsg());
        Assert.Equal("6000=from_the_verse 6001=" + new string('v', 3000), Fields(new OMNM(oPeer.OMgetMessage())));

        // Sends an admin request for `display_uptime`. The reply may span several messages, each
        // holding several NMs.
        oPeer.OMputMessage(new OMNM("0 1 display_uptime 32765 1 english").OMwriteMsg());
        List<OMNM> oReply = new List<OMNM>();
        // The loop ends once the last NM read carries field 32766.
        while (oReply.Count == 0 || oReply[oReply.Count - 1].OMgetFieldCount(32766) == 0)
        {
          OMNM oRead = new OMNM(oPeer.OMgetMessage());
          // Each NM is copied because `oRead` is moved over by `OMfirst` and `OMnext`.
          for (bool b = oRead.OMfirst(); b; b = oRead.OMnext()) oReply.Add(oRead.OMcopy());
        }
        Assert.Equal(0, AdminClient.Code(oReply));
        Assert.Contains("Start Time : ", AdminClient.Text(oReply));
        oPeer.OMcloseStream();
      }
      finally
      {
        // `OMcloseClient` may throw when the device is already closed. Removal is retried through
        // `Harness.Until` until it succeeds.
        oListener.Stop();
        try { oVerse.OMcloseClient(sName); } catch (OMException) { }
        Harness.Until(() => { try { oVerse.OMremoveClient(sName); return true; } catch (OMException) { return false; } });
      }
    }

    // ---- tables and tokenizer ----

    [Fact]
    public void TableFromFormatAndIniFeedsALexedEnc()
    {
      string sFmt = Path.Combine(sDir, "lib_pages.fmt"), sIni = Path.Combine(sDir, "lib_pages.ini"), sTbl = Path.Combine(sDir, "lib_pages.tbl");
      // Columns are `lex`, `page`, `help`, `perm` and `fq`; `perm` defaults to 0 and `fq` to `no`.
      File.WriteAllText(sFmt, "lex page help perm : 0 fq : no\n");
      // A row starts with `/`, and pairs may come in any order. The indented line continues the
      // second row.
      File.WriteAllText(sIni, "/ lex = lib_up page = display_uptime\n/ page = display_env lex = lib_env\n  perm = 2 help = 'show the env' fq = yes\n");
      OMTbl oTbl = new OMTbl();
      oTbl.OMloadFmt(sFmt);
      oTbl.OMloadIni(sIni);
      // Row 0 has `lex`, `page` and the two defaults, 4 items; row 1 sets all five, so 9 in all.
      // Help has no default, so it is undefined in row 0.
      Assert.Equal(2, oTbl.OMgetNumRows());
      Assert.Equal(9, oTbl.OMgetNumItems());
      Assert.Equal("0", oTbl.OMgetItem(0, 3));
      Assert.False(oTbl.OMisDefined(0, 2));
      Assert.Equal("show the env", oTbl.OMgetItem(1, 2));
      oTbl.OMwriteTbl(sTbl);

      OMNEVerse oVerse = Harness.Verse;
      oVerse.OMaddLexedPageEnc("lib_lex");
      try
      {
        OMLexedEnc oEnc = oVerse.OMgetLexedPageEnc("lib_lex");
        // The encoder loads the written table and looks pages up by their `lex` name.
        oEnc.OMaddPageTbl(sTbl);
        OMLexRefEntry oEnv = oEnc.OMgetPageRef("lib_env"), oUp = oEnc.OMgetPageRef("lib_up");
        // Text items become typed values: `perm` 2 becomes the number 2 and `fq` `yes` becomes
        // true.
        Assert.Equal(new object[] { "display_env", "show the env", 2, true },
                     new object[] { oEnv.OMgetPage(), oEnv.OMgetHelp(), oEnv.OMgetPermissionLevel(), oEnv.OMisFullyQualified() });
        // Row 0 has no help in the table, so the page's own help is used.
        Assert.Equal(new object[] { "display_uptime", new com.prideren.omne.pages.display_uptime().OMgetHelp(), 0, false },
                     new object[] { oUp.OMgetPage(), oUp.OMgetHelp(), oUp.OMgetPermissionLevel(), oUp.OMisFullyQualified() });
      }
      finally
      {
        // The encoder is removed from the shared verse even when an assertion fails.
        oVerse.OMremoveEnc("lib_lex");
      }

      // a deleted row stays in place, empty; a table saved over a longer one reloads with its own rows only
      oTbl.OMdeleteRow(1);
      Assert.Equal(2, oTbl.OMgetNumRows());
      Assert.Equal(new object[] { false, "display_uptime" }, new object[] { oTbl.OMisDefined(1, 0), oTbl.OMgetItem(0, 1) });
      oTbl.OMwriteTbl(sTbl);
      OMTbl oBack = new OMTbl();
      oBack.OMloadTbl(sTbl);
      // The reload holds only row 0's 4 items.
      Assert.Equal(4, oBack.OMgetNumItems());
    }

    [Fact]
    public void KeyedTableLoadsWithItsKeyOnlyAndBadTablesAreRefused()
    {
      OMTbl oTbl = new OMTbl();
      // A sparse table: row 0 has columns 0 and 3, and row 2 has column 1.
      oTbl.OMupdateItem(0, 0, "lib_a");
      oTbl.OMupdateItem(0, 3, "three");
      oTbl.OMupdateItem(2, 1, "lib b");
      string sKeyed = Path.Combine(sDir, "lib_keyed.tbl"), sPlain = Path.Combine(sDir, "lib_plain.tbl");
      oTbl.OMwriteTbl(sKeyed, "lib table key");
      byte[] ayFile = File.ReadAllBytes(sKeyed);
      Assert.Equal(new byte[] { 0, 0, 0, 64 }, ayFile.Take(4));    // the random key seed comes first
      // With a key, no item appears in plain text in the file.
      Assert.DoesNotContain("lib_a", Encoding.ASCII.GetString(ayFile));
      OMTbl oBack = new OMTbl();
      oBack.OMloadTbl(sKeyed, "lib table key");
      Assert.Equal(new[] { "lib_a", "three", "lib b" }, new[] { oBack.OMgetItem(0, 0), oBack.OMgetItem(0, 3), oBack.OMgetItem(2, 1) });
      Assert.Equal(3, oBack.OMgetNumItems());
      // A wrong key is refused with 6 rather than loading scrambled items.
      Assert.Equal(6, Err(() => new OMTbl().OMloadTbl(sKeyed, "lib wrong key")));

      oTbl.OMwriteTbl(sPlain);
      byte[] ayPlain = File.ReadAllBytes(sPlain);
      // Setting 200 at offset 15 makes the value's length run past the data, so the load is
      // refused.
      ayPlain[15] = 200;                                           // frame length, row, column, then the value's length
      File.WriteAllBytes(sPlain, ayPlain);
      Assert.Equal(6, Err(() => new OMTbl().OMloadTbl(sPlain)));

      string sFmt = Path.Combine(sDir, "lib_two.fmt"), sBad = Path.Combine(sDir, "lib_bad.ini");
      File.WriteAllText(sFmt, "lex page\n");
      // The row has no `=`, so it has no pair.
      File.WriteAllText(sBad, "/ lex lib_up\n");
      Assert.Equal(7, Err(() => new OMTbl().OMloadIni(sBad)));  // no format yet
      OMTbl oIni = new OMTbl();
      oIni.OMloadFmt(sFmt);
      // Loading a format a second time gives 8. A bad row gives 6, and a missing file gives 7.
      Assert.Equal(8, Err(() => oIni.OMloadFmt(sFmt)));
      Assert.Equal(6, Err(() => oIni.OMloadIni(sBad)));
      Assert.Equal(7, Err(() => oIni.OMloadIni(Path.Combine(sDir, "lib_none.ini"))));
    }

    [Fact]
    public void TokenizerSplitsWhiteSpaceAndQuotes()
    {
      // Whitespace here is space, tab and newline, and the quote is `'`. An empty quote gives an
      // empty token. A quote starts a new token even with no whitespace before it, so `d'e f'`
      // gives `d` and `e f`.
      OMTokenizer oTokens = new OMTokenizer(" a\t'b c' '' d'e f'\n");
      // Peeking returns the next token without consuming it.
      Assert.Equal("a", oTokens.OMpeekNextToken());
      List<string> oSeen = new List<string>();
      while (oTokens.OMhasMoreTokens()) oSeen.Add(oTokens.OMgetNextToken());
      Assert.Equal(new[] { "a", "b c", "", "d", "e f" }, oSeen);
      // Asking past the last token gives 7.
      Assert.Equal(7, Err(() => oTokens.OMgetNextToken()));

      // With `,` as the only whitespace, spaces stay inside tokens, and `"` now quotes.
      oTokens.OMsetWhiteSpace(",");
      oTokens.OMsetQuote('"');
      oTokens.OMsetStream("x y,\"1,2\",z");
      Assert.Equal(new[] { "x y", "1,2", "z" }, new[] { oTokens.OMgetNextToken(), oTokens.OMgetNextToken(), oTokens.OMgetNextToken() });
      oTokens.OMsetStream("old");
      Assert.Equal("old", oTokens.OMpeekNextToken());
      oTokens.OMsetStream("new");                          // the token looked at before is dropped
      Assert.Equal("new", oTokens.OMgetNextToken());
      // A quote left open gives 6.
      OMTokenizer oOpen = new OMTokenizer("ok 'open");
      Assert.Equal("ok", oOpen.OMgetNextToken());
      Assert.Equal(6, Err(() => oOpen.OMgetNextToken()));
    }

    // ---- logger and trace ----

    /// <summary> the next datagram (u32 length + NM) that oWanted accepts</summary>
    private static OMNM Datagram(UdpClient oUdp, Func<OMNM, bool> oWanted)
    {
      // Datagrams the filter rejects are discarded. When none is wanted, `Receive` throws once the
      // caller's 5-second timeout expires.
      while (true)
      {
        IPEndPoint oFrom = null;
        byte[] ayData = oUdp.Receive(ref oFrom);
        // The first 4 bytes must hold the length of the rest, and the NM is parsed from the bytes
        // after them.
        Assert.Equal(ayData.Length - 4, OMMisc.OMconvertBytesToUInt(ayData));
        OMNM oNM = new OMNM(new OMMessage(ayData.Skip(4).ToArray()));
        if (oWanted(oNM)) return oNM;
      }
    }

    [Fact]
    public void LoggerWritesLogFileLinesAndSendsLogNetDatagrams()
    {
      string[] asEnv = { "MML_LOGGER_ADDR", "MML_LOG_TYPE", "MML_LOG_FILE", "MML_LOG_FILE_DIR" };
      // The environment variables and the logger are process-wide, so they are saved for the
      // `finally` below.
      string[] asSaved = asEnv.Select(OMMisc.OMgetEnv).ToArray();
      OMLogger oSaved = OMMisc.OMgetLogger();
      using (UdpClient oUdp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
      {
        oUdp.Client.ReceiveTimeout = 5000;
        try
        {
          string[] asSet = { "127.0.0.1:" + ((IPEndPoint)oUdp.Client.LocalEndPoint).Port, "log_file", "lib_log.txt", sDir };
          // The variables set, in order: the logger address is the test's UDP socket, the type is
          // a log file, then the file name and its directory.
          for (int i = 0; i < asEnv.Length; i++) OMMisc.OMsetEnv(asEnv[i], asSet[i]);
          OMLogger oFile = new OMLogger("lib_file_logger");
          // Installed only around the one log call and restored before closing, so other code
          // never logs to a closed logger.
          OMMisc.OMsetLogger(oFile);
          OMMisc.OMlog("lib héllo wörld");
          OMMisc.OMsetLogger(oSaved);
          oFile.OMclose();
          // The file holds an opened line, the message line and a closed line, in that order.
          string[] asLines = File.ReadAllText(Path.Combine(sDir, "lib_log.txt")).Split('\n');
          Assert.EndsWith(" has been opened.", asLines[0]);
          Assert.EndsWith("] : lib héllo wörld", asLines[1]);
          Assert.EndsWith(" has been closed.", asLines[2]);
          // After closing, logging gives 6 and a second close gives 8.
          Assert.Equal(6, Err(() => oFile.OMlog("late")));
          Assert.Equal(8, Err(() => oFile.OMclose()));
          // Even in log-file mode, a datagram naming the logger in field 30003 reaches the logger
          // address.
          Assert.Equal("lib_file_logger", Datagram(oUdp, n => n.OMgetFieldCount(30003) > 0).OMgetDataString(30003, 0));

          OMMisc.OMsetEnv("MML_LOG_TYPE", "log_net");
          // In net mode, the opened and closed lines and the text go out as datagrams, each with
          // the logger name in 30003 and its text in 20008.
          OMLogger oNet = new OMLogger("lib_net_logger");
          OMMisc.OMsetLogger(oNet);
          OMMisc.OMlog("lib net text");
          OMMisc.OMlogNet(new OMNM("31300 1 lib_meter"));
          OMMisc.OMsetLogger(oSaved);
          oNet.OMclose();
          Assert.EndsWith(" has been opened.", Datagram(oUdp, n => n.OMgetDataString(30003, 0) == "lib_net_logger").OMgetDataString(20008, 0));
          OMNM oText = Datagram(oUdp, n => n.OMgetDataString(20008, 0) == "lib net text");
          // A text datagram carries `alert` in 31006 and the fixed value asserted in 31802.
          Assert.Equal(new[] { "alert", "18.8.0.0" }, new[] { oText.OMgetDataString(31006, 0), oText.OMgetDataString(31802, 0) });
          // `OMlogNet` sends the given NM, with the process name in 31001.
          Assert.Equal(OMMisc.OMgetProcName(), Datagram(oUdp, n => n.OMgetDataString(31300, 0) == "lib_meter").OMgetDataString(31001, 0));
          Assert.EndsWith(" has been closed.", Datagram(oUdp, n => n.OMgetDataString(30003, 0) == "lib_net_logger").OMgetDataString(20008, 0));

          OMMisc.OMsetEnv("MML_LOG_TYPE", "log_somewhere");
          // An unknown log type gives 24. A logger address not in `host:port` form gives 6.
          Assert.Equal(24, Err(() => new OMLogger()));
          OMMisc.OMsetEnv("MML_LOG_TYPE", "log_net");
          OMMisc.OMsetEnv("MML_LOGGER_ADDR", "lib_logical_name");
          Assert.Equal(6, Err(() => new OMLogger()));
        }
        finally
        {
          OMMisc.OMsetLogger(oSaved);
          // Variables that were set get their old value back; those that were absent are removed
          // again.
          for (int i = 0; i < asEnv.Length; i++)
            if (asSaved[i] != null) OMMisc.OMsetEnv(asEnv[i], asSaved[i]);
            else if (OMMisc.OMgetEnv(asEnv[i]) != null) OMMisc.OMunsetEnv(asEnv[i]);
        }
      }
    }

    [Fact]
    public void TraceRollsOverByLinesAndByBytes()
    {
      // The trace limits are process-wide and are restored in `finally`.
      long lLines = OMMisc.OMtraceMaxLines(), lBytes = OMMisc.OMtraceMaxBytes();
      try
      {
        foreach (bool bByLines in new[] { true, false })
        {
          string sPfx = Path.Combine(sDir, bByLines ? "lib_trace_lines" : "lib_trace_bytes");
          OMMisc.OMsetTraceMaxLines(bByLines ? 3 : 0);
          OMMisc.OMsetTraceMaxBytes(bByLines ? 0 : 300);         // three lines of ~130 bytes
          OMMisc.OMsetTraceFile(sPfx);
          // The rollover count is process-wide, so only the growth from this point is checked.
          int iRolls = OMMisc.OMtraceRollOvers();
          for (int i = 1; i <= 7; i++) OMMisc.OMtrace("lib line " + i + new string('-', bByLines ? 0 : 100));
          // Seven lines with room for three per file give two rollovers.
          Assert.Equal(iRolls + 2, OMMisc.OMtraceRollOvers());
          Assert.Equal(new[] { "trace started.", "lib line 4", "lib line 5", "lib line 6", "trace finished." },
                       File.ReadAllLines(sPfx + ".old.txt").Select(s => s.Substring(s.IndexOf("> ") + 2).TrimEnd('-')));
          OMMisc.OMunsetTraceFile();
          Assert.Contains("lib line 7", File.ReadAllText(sPfx + ".cur.txt"));
        }
      }
      finally
      {
        OMMisc.OMunsetTraceFile();
        OMMisc.OMsetTraceMaxLines(lLines);
        OMMisc.OMsetTraceMaxBytes(lBytes);
      }
    }
  }
}
