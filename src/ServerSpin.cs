/*
 * Decodes one spin outcome from a packed byte buffer and holds it, linked through _nextSpin to the
 * spins that follow it in the same sequence. The constructor reads a fixed header, then a counted
 * series of typed extra records. It stores the number of bytes it consumed in the static
 * _lastSize, so a caller can step to the next spin in the buffer. Static helpers read or build an
 * 8-byte checksum slot at the end of a buffer. VerifyWinRatio compares a locally computed win
 * ratio with the decoded one and, on a mismatch or while every spin is tracked, uploads a tracking
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FC;
using JsonFx.Json;

public sealed class ServerSpin
{
    /// <summary>
    /// Type byte of each extra record. The numeric values are read directly from the buffer, so
    /// renumbering them changes how records are decoded.
    /// </summary>
    public enum ExtraDataType : int
    {
        SymbolReplacement = 0,
        LockedReel = 1,
        CustomAllSymbolTypeReplace = 2,
        RsmSpin = 3,
        FreeSpinReelStripPick = 4,
        ReelShift = 5,
        SymbolClusters = 6,
        CustomRandomSymbols = 7,
        CustomFreeSpinSymbolReward = 8,
	    ExpandingSymbols = 9,
    }

    /// <summary>
    /// Applied to two header bytes: the low 7 bits hold a count from 0 to 127 and the high bit
    /// holds a flag.
    /// </summary>
    private const byte MASK_EXTRA_DATA_LENGTH = 0x7F; //mask the lower 7 bits for extraData length (Max length 127)

    public bool _paidSpin;

    public byte[] _reelIndexes;

    public SymbolValue[] _symbolReplacements;

    public int _newlyLockedReel;

    public int _rsmSpinIndex;
    /// <summary>
    /// Filled only by an RsmSpin record; otherwise it stays null.
    /// </summary>
    public int[] _rsmMidSpinOutcomeIndexes;

    public SymbolValue _allSymbolTypeReplace;

    public SymbolValue _freeSpinsReelStripPickSymbol;

    public int _reelShiftRemovedReel;
    public SymbolValue[] _reelShiftNewReelSymbols;

    public SymbolValue _clusterSymbol;

    public byte[] _bonusWheelSelections;

    public List<SymbolPosition[]> _clusters;

    public SymbolPosition[] _changedSymbols;

	public byte[] _expandReels;

    public ServerSpin _nextSpin;

    /// <summary>
    /// Static and overwritten by every parse, so it has to be read right after the constructor call
    /// it belongs to.
    /// </summary>
    public static int _lastSize;

    public int _idx;

    public int _sequenceIdx;

    public ushort _winSizeRatioShort;

    public byte _minigamePlays;

    public byte _freeSpins;

    public bool _isFtue;

    public ServerSpin()
    {

    }

    /// <summary>
    /// b is the buffer, i is the offset of this spin within it, and numReels is the number of reel
    /// index bytes. With numReels 5 the fixed header is 1 + 5 + 2 + 1 + 1 = 10 bytes. A
    /// SymbolReplacement record with three values adds 1 + 1 + 3 more, which gives _lastSize 15.
    /// </summary>
    public ServerSpin(byte[] b, int i, int numReels)
    {
        int si = i;
        byte spin = b[i++];                   // b[0], spin stuff

        // For example, a first byte of 0x83 means a paid spin followed by three extra records.
        _paidSpin = ((spin >> 7) % 2) == 1;
        byte rtPackedBytes = (byte)(spin & MASK_EXTRA_DATA_LENGTH);  //extract runtime packed bytes length

        // reel spins
        _reelIndexes = new byte[numReels];

        for (int j = 0; j < numReels; j++)  // b[1,2,3,4,5]  5 reels
        {
            _reelIndexes[j] = b[i++];
        }

        byte[] ws = new byte[] { b[i++], b[i++] };    // b[6-7]
        // Win ratio in hundredths, read in BitConverter's machine byte order; a stored 250 means
        // 2.5.
        _winSizeRatioShort = BitConverter.ToUInt16(ws, 0);

        if (BitConverter.ToUInt16(b, i - 2) != _winSizeRatioShort)
        {
            throw new Exception("ToUInt16");
        }

        _freeSpins = b[i++];             // b[8]

        spin = b[i++];                   // b[9], ftue and minigamePlays

        _isFtue = ((spin >> 7) % 2) == 1;
        _minigamePlays = (byte)(spin & MASK_EXTRA_DATA_LENGTH);

        // -1 marks the absence of an RsmSpin record, because any index read from a single byte is
        // 0 to 255.
        _rsmSpinIndex = -1;

        // extra byte data
        for (int j = 0; j < rtPackedBytes; j++)
        {
            byte type = b[i++];
            switch (type)
            {
                case (byte)ExtraDataType.SymbolReplacement:
                    _symbolReplacements = new SymbolValue[b[i++]];

                    for (int k = 0; k < _symbolReplacements.Length; k++)
                    {
                        _symbolReplacements[k] = (SymbolValue)b[i++];
                    }
                    break;
                case (byte)ExtraDataType.LockedReel:
                    _newlyLockedReel = b[i++];
                    break;
                case (byte)ExtraDataType.CustomAllSymbolTypeReplace:
                    _allSymbolTypeReplace = (SymbolValue)b[i++];
                    break;
                case (byte)ExtraDataType.RsmSpin:
                    _rsmSpinIndex = b[i++];

                    byte moCount = b[i++];

                    List<int> moList = new List<int>();
                    for (int cnt = 0; cnt < moCount; ++cnt)
                    {
                        moList.Add(b[i++]);
                    }

                    _rsmMidSpinOutcomeIndexes = moList.ToArray();
                    break;
                case (byte)ExtraDataType.FreeSpinReelStripPick:
                    _freeSpinsReelStripPickSymbol = (SymbolValue)b[i++];
                    break;
                case (byte)ExtraDataType.ReelShift:
                    {
                        _reelShiftRemovedReel = b[i++];

                        byte newSymbolCount = b[i++];
                        _reelShiftNewReelSymbols = new SymbolValue[newSymbolCount];

                        for (int k = 0; k < newSymbolCount; ++k)
                        {
                            _reelShiftNewReelSymbols[k] = (SymbolValue)b[i++];
                        }
                        break;
                    }
                case (byte)ExtraDataType.SymbolClusters:
                    {
                        _clusterSymbol = (SymbolValue)b[i++];

                        //get clusters count
                        byte clusterCount = b[i++];

                        // The cluster layout is the cluster symbol, the cluster count, one size
                        // byte per cluster, a position count, then all column bytes followed by
                        // all row bytes.
                        _clusters = new List<SymbolPosition[]>();

                        //create buffer for each cluster
                        for (int n = 0; n < clusterCount; ++n)
                        {
                            byte clusterSize = b[i++];
                            _clusters.Add(new SymbolPosition[clusterSize]);
                        }

                        byte posCount = b[i++];
                        byte[] posColumns = new byte[posCount];
                        for (int n = 0; n < posCount; ++n)
                        {
                            posColumns[n] = b[i++];
                        }

                        byte[] posRows = new byte[posCount];
                        for (int n = 0; n < posCount; ++n)
                        {
                            posRows[n] = b[i++];
                        }

                        // Positions are handed out in order. For example, sizes 2 and 3 with five
                        // positions give cluster 0 positions 0-1 and cluster 1 positions 2-4.
                        // posCount must be at least the sum of the sizes, or the indexing runs
                        // past the arrays.
                        int consumedPos = 0;
                        for (int n = 0; n < clusterCount; ++n)
                        {
                            for (int c = 0, ci = _clusters[n].Length; c < ci; ++c)
                            {
                                _clusters[n][c] = new SymbolPosition(posColumns[consumedPos + c], posRows[consumedPos + c]);
                            }
                            consumedPos += _clusters[n].Length;
                        }

                        break;
                    }
                case (byte)ExtraDataType.CustomRandomSymbols:
                    {
                        byte total = b[i++];
                        _changedSymbols = new SymbolPosition[total];

                        for (int k = 0; k < total; ++k)
                        {
                            // C# evaluates arguments left to right, so the first byte of each pair
                            // becomes the first constructor argument.
                            _changedSymbols[k] = new SymbolPosition(b[i++], b[i++]);
                        }
                        break;
                    }
                case (byte)ExtraDataType.CustomFreeSpinSymbolReward:
                    {
                        byte total = b[i++];
                        _bonusWheelSelections = new byte[total];

                        for (int k = 0; k < total; ++k)
                        {
                            _bonusWheelSelections[k] = b[i++];
                        }

                        break;
                    }
				case (byte)ExtraDataType.ExpandingSymbols:
					{
						byte total = b[i++];
						_expandReels = new byte[total];

						for (int k = 0; k < _expandReels.Length; ++k)
						{
							_expandReels[k] = b[i++];
						}

						break;
					}
                // An unknown type stops parsing at once and leaves any later records unread. In
                // that case _lastSize counts only the bytes up to and including that type byte.
                default:
                    _lastSize = (i - si);
                    return;
            }
        }

        _lastSize = (i - si);
    }

    /// <summary>
    /// Copies the last 8 of the first length bytes of the buffer.
    /// </summary>
    public static byte[] ExtractChecksumFromBytes(byte[] bytes, int length)
    {
        byte[] checksum = new byte[8];

        for (int i = 0, n = length - 8; i < 8; ++i, ++n)
        {
            checksum[i] = bytes[n];
        }

        return checksum;
    }

    /// <summary>
    /// Overwrites the 8 bytes just before length with the values 0 to 7 in the caller's array, then
    /// hashes the whole array rather than only its first length bytes. This uses the same
    /// placeholder sequence that CreateChecksumFromMemoryStream writes.
    /// </summary>
    public static byte[] CreateChecksumFromBytes(byte[] bytes, int length)
    {
        for (int n = length - 8, c = 0; n < length; ++n, ++c)
        {
            bytes[n] = (byte)c;
        }

        return SimpleHash.HashConstantLength(bytes);
    }

    public static byte[] CreateChecksumFromMemoryStream(MemoryStream ms)
    {
        // Writes the placeholders 0 to 7 at the current position and hashes the full stream
        // contents. It then rewinds and writes the hash over the placeholders, which leaves the
        // position just after the hash.
        long pos = ms.Position;

        for (int c = 0; c < 8; ++c)
        {
            ms.WriteByte((byte)c);
        }

        byte[] checksum = SimpleHash.HashConstantLength(ms.ToArray());

        ms.Position = pos;

        foreach(var b in checksum)
        {
            ms.WriteByte(b);
        }

        return checksum;
    }

    public string GetJsonDump()
    {
        return JsonWriter.Serialize(this).Replace("\"", "'");
    }

    public string PaidOrFree()
    {
        return _paidSpin ? "paid" : "free";
    }

    public double GetRoundedWinRatio()
    {
        return ((double)_winSizeRatioShort) / 100;
    }

    /// <summary>
    /// Sums this spin and every spin linked after it; for example, 150 and 30 hundredths give 1.8.
    /// </summary>
    public double GetRoundedWinRatioForSequence()
    {
        double val = GetRoundedWinRatio();

        for (var next = _nextSpin; next != null; next = next._nextSpin)
        {
            val += next.GetRoundedWinRatio();
        }

        return val;
    }

    public void VerifyWinRatio(double winRatio)
    {
        // The value is rounded to hundredths and capped at 65535 before the cast, so large ratios
        // do not wrap; for example, 1.234 becomes 123.
        ushort actualWinRatio = (ushort)Math.Min(Math.Round(winRatio * 100), ushort.MaxValue);
        string txtVal = null;
        string sub6 = null;

        if (actualWinRatio != _winSizeRatioShort)
        {
            var themeSpins = ServerSpinsManager.GetCurrentThemeSpins();
            var reelIndexes = ServerSpinsManager.GetCurrentSpinReelIndexes();

            txtVal = "theme=" + SlotMachine.instance._themeId + ", idx=" + this._idx + ", seqIdx=" + this._sequenceIdx
                + ", ftue=" + ServerSpinsManager.InFtueSpins + ", seed=" + themeSpins[1] + ", spinsInTheme=" + themeSpins[0] + ", reelIndexes=" + reelIndexes;
            sub6 = "ServerSpin.VerifyWinRatio";
            Debug.LogError("ServerSpin.VerifyWinRatio: Mismatch! expected=" + _winSizeRatioShort + " actual=" + actualWinRatio + ", " + txtVal);
            Debug.Log("SpinJson= " + GetJsonDump());
            ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);

            // This static flag stays set after the call, so later matching spins also reach the
            // upload below, with sub6 set to LogEverySpin.
            Brain._trackEverySpin = true;
        }
        else
        {
            sub6 = "ServerSpin.LogEverySpin";

            if (!SlotMachine.instance._simulatorSkipLogs)
            {
            }
        }

        // txtVal stays null for a matching spin, so the context text is sent only for mismatches.
        if (Brain._trackEverySpin)
        {
            var ev = new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.error);
            ev.val = _winSizeRatioShort;
            ev.val2 = actualWinRatio;
            ev.sub6 = sub6;
            ev.success = false;
            ev.txt_val = txtVal;
            TrackingEngine.UploadEvent(ev, true);
        }
    }

    public override string ToString()
    {
        return PaidOrFree() + " nextSpin=" + (_nextSpin != null ? _nextSpin.PaidOrFree() : string.Empty);
    }
}
