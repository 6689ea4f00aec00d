/*
 * Splits a byte buffer into fixed-size packets, groups them into blocks of at most 192 data
 * packets, and adds parity packets computed with GF log/antilog tables and a per-block-size
 * dispersal matrix. Encoding writes a 13-byte header plus body into each packet and records the GF
 * logarithm of every body byte in one shared table. Parity packets are computed from that table,
 * and the table is returned so more parity can be made later. Decoding groups received packets by
 * part number and drops duplicates and mismatched ones. For each block it rebuilds missing data
 * packets by inverting the matrix rows of the packets it has, then joins the bodies and trims the
 * end padding.
 */
namespace ScreenTransfer {
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Security.Cryptography;
	using System.IO;


	/// <summary>
	/// The constructor sets up the static GF tables and builds one matrix per block size; the
	/// encode and decode methods read those matrices through mMatrices.
	/// </summary>
	public unsafe class RSEncoding {

		#region Structs
		/// <summary>
		/// Header layout, 4+1+1+1+1+1+2+2 = 13 bytes: master sequence, parity flag, part number,
		/// parts total, id, data count, body length, trailing zeros.
		/// </summary>
		public const short mHeaderLen = 13;
		#endregion

		#region Helper Classes

		/// <summary>
		/// Result of one encode call: one EncodedBlock per part, in part order, plus the log table
		/// the parity was computed from.
		/// </summary>
		public class EncodeResult {
			public int MasterSequence;
			public List<EncodedBlock> Blocks;
			/// <summary>
			/// One entry per body byte across all data packets, padding included: the GF log of the
			/// byte, or -1 when the byte is zero. Pass it to UnsafeEncodeMoreParityPackets to add
			/// parity later.
			/// </summary>
			public int[] LogTable;
            public EncodeResult(int aMaster) {
				MasterSequence = aMaster;
				Blocks = new List<EncodedBlock>();
			}
			/// <summary>
			/// Sums block totals; these count the header bytes of each packet as well as its body.
			/// </summary>
			public long DataBytes {
				get {
					long bytes = 0;
					foreach (EncodedBlock eb in Blocks) bytes += eb.DataBytes;

					return bytes;
				}
			}

			public long ParityBytes {
				get {
					long bytes = 0;
					foreach (EncodedBlock eb in Blocks) bytes += eb.ParityBytes;

					return bytes;
				}
			}

			/// <summary>
			/// Returns only the data packets, block by block; their Data arrays still begin with
			/// the 13-byte header.
			/// </summary>
			internal List<Packet> CollectDataPackets() {
				List<Packet> aList = new List<Packet>();
				foreach (EncodedBlock e in this.Blocks) aList.AddRange(e.Data);

				return aList;
			}
		}

		/// <summary>
		/// One part of the input: its data packets and the parity packets computed over them.
		/// </summary>
		public class EncodedBlock {
			public int MasterSequence;
			public List<Packet> Data;
			public List<Packet> Parity;
			/// <summary>
			/// Byte totals here include each packet's header.
			/// </summary>
			public long DataBytes;
			public long ParityBytes;

			public EncodedBlock(int aMaster) {
				this.MasterSequence = aMaster;
				this.DataBytes = 0;
				this.ParityBytes = 0;

				Data = new List<Packet>();
				Parity = new List<Packet>();
			}
		}

		/// <summary>
		/// Data holds header plus body when built by the encoder, but only the body when filled by
		/// ReadPacket. Length is always the body length.
		/// </summary>
		public class Packet {
			public int MasterSequence;
			public int PartNum; //The step this packet encodes
			public int PartsTotal; // Total # of steps
			public int Parity; //Denotes if it is a packet with real data (0) or parity data (1)
			public int DataCount; //Real data count
			/// <summary>
			/// Counted separately for data packets (0 to DataCount-1) and parity packets (0
			/// onward); a parity packet uses matrix row DataCount + Id.
			/// </summary>
			public int Id;
			public int Length;
			/// <summary>
			/// Zero bytes added past the input's end in this block; the decoder cuts them from the
			/// block's last data packet.
			/// </summary>
			public int TrailingZeros;
			public byte[] Data;

			/// <summary>
			/// Identity is sequence, kind, part and id only, so two packets with different bodies
			/// or lengths still compare equal.
			/// </summary>
			public override bool Equals(object obj) {
				Packet other = obj as Packet;
				if (other == null) return false;
				return other.MasterSequence == this.MasterSequence && other.Parity == this.Parity
					&& other.PartNum == this.PartNum && other.Id == this.Id;
			}

			public override int GetHashCode() {
			    // Built from the same four fields as Equals, so equal packets get equal hash
			    // codes.
			    return MasterSequence + 32767 + 1000000 * (Parity + 1) + (PartNum + 1000) + Id;
			}

			public override string ToString() {
				return "RSEncoding packet";
			}
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Body capacity of the given number of packets, for example 10 packets of 1013 bytes hold
		/// 10 * (1013 - 13) = 10000 bytes.
		/// </summary>
		public int GetMaxLenghtForPackets(int aDesiredPackets, int aPacketSize) {
			return (aDesiredPackets * (aPacketSize - mHeaderLen));
		}

		double mParity;
		/// <summary>
		/// Largest block size that has a matrix; capped at 192 in InitMatrices.
		/// </summary>
		short mMaxPacketsPerEncode;
		/// <summary>
		/// Indexed by data packet count: slot 0 is null and slot i holds the matrix for blocks of i
		/// data packets.
		/// </summary>
		List<ushort[][]> mMatrices;
		public RSEncoding(short aMaxPacketsPerEncode, double aParity) {
			// Must run before the Common.MemCpy calls in header writing and output copying.
			Common.InitMemCpy();

			// Sets up the static GFlog and GFilog tables that every encode and decode loop reads.
			GFArithmetics.InitTables(8);
			this.mParity = aParity;
			this.InitMatrices(aMaxPacketsPerEncode);
		}

		/// <summary>
		/// Frees the static GF tables when this instance is collected.
		/// </summary>
		~RSEncoding() {
			GFArithmetics.FreeTables();
		}

		/// <summary>
		/// Loads the matrices from a temp-folder cache file when it holds the expected count.
		/// Otherwise it builds them and writes the file.
		/// </summary>
		private void InitMatrices(short aMaxPacketsPerEncode) {
			mMaxPacketsPerEncode = aMaxPacketsPerEncode;
			if (mMaxPacketsPerEncode > 192) mMaxPacketsPerEncode = 192;
			bool bUseCache = false;
			// The file name uses the requested count before the cap, so a request of 300 uses
			// RSmat300.cache holding 192 matrices.
			string sCacheFile = System.IO.Path.GetTempPath() + "\\RSmat" + aMaxPacketsPerEncode + ".cache";
			if (System.IO.File.Exists(sCacheFile)) bUseCache = true;

			if (bUseCache) {
				System.IO.FileStream fsIn = null;
				try {
					fsIn = new System.IO.FileStream(sCacheFile, System.IO.FileMode.Open,
						System.IO.FileAccess.Read, System.IO.FileShare.Read);
					System.IO.BinaryReader bw = new System.IO.BinaryReader(fsIn);

					mMatrices = new List<ushort[][]>();
					// Placeholder so list index equals data packet count.
					mMatrices.Add(null);

					int iCount = bw.ReadInt32();
					// A count mismatch throws, which lands in the catch below and falls back to
					// building the matrices.
					if (iCount != mMaxPacketsPerEncode) throw new System.IO.InvalidDataException();
					for (int i = 0; i < mMaxPacketsPerEncode; i++) {
						// Row count then column count, in the order the writer below stores them.
						int iX = bw.ReadUInt16();
						int iY = bw.ReadUInt16();
						ushort[][] ushXy = new ushort[iX + iY][];
						for (int iXy = 0; iXy < iY + iX; iXy++) ushXy[iXy] = new ushort[iY];
						// Only the first iX rows are read from the file; the rest of the allocated
						// rows stay zero.
						for (int itY = 0; itY < iX; itY++) {
							for (int itX = 0; itX < iY; itX++) {
								ushXy[itY][itX] = bw.ReadUInt16();
							}
						}
						mMatrices.Add(ushXy);
					}
					bw.Close();
					fsIn.Close();
				} catch (Exception) {
					if (fsIn != null) fsIn.Close();
					if (mMatrices != null) mMatrices.Clear();
					bUseCache = false;
				}
			}

			if (!bUseCache) {
				// After a failed read the list is empty, so this test forces a rebuild.
				if (mMatrices == null || mMatrices.Count != mMaxPacketsPerEncode + 1) {
					mMatrices = new List<ushort[][]>();
					mMatrices.Add(null);
					// Matrix for i data packets; encoders use row DataCount + Id for parity, which
					// stays at or below 255.
					for (int i = 1; i <= mMaxPacketsPerEncode; i++) mMatrices.Add(Matrix.GetInformationDispersalMatrix(i, 256 - i));
				}

				// Write errors are swallowed; the in-memory matrices are still usable and the
				// cache is simply retried next time.
				System.IO.FileStream fsOut = null;
				try {
					fsOut = new System.IO.FileStream(sCacheFile, System.IO.FileMode.Create,
						System.IO.FileAccess.Write, System.IO.FileShare.None);
					System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fsOut);
					// File format: the matrix count, then for each matrix its rows and columns as
					// ushorts, followed by its values row by row.
					bw.Write(mMatrices.Count - 1);
					foreach (ushort[][] ushX in mMatrices) {
						if (ushX == null) continue;
						bw.Write((ushort)ushX.Length);
						bw.Write((ushort)ushX[0].Length);
						for (int iY = 0; iY < ushX.Length; iY++) {
							for (int iX = 0; iX < ushX[iY].Length; iX++) {
								bw.Write(ushX[iY][iX]);
							}
						}
					}
					bw.Flush();
					fsOut.Flush();
					bw.Close();
					fsOut.Close();
				} catch (Exception) {
					if (fsOut != null) try { fsOut.Dispose(); } catch (Exception) { }
				}
			}
		}

		/// <summary>
		/// Builds extra parity packets for the block described by example, using the log table from
		/// an earlier UnsafeEncode or UnsafeEncodeAll. Ids continue from alreadyEncodedCount.
		/// </summary>
		public EncodedBlock UnsafeEncodeMoreParityPackets(Packet example, int[] logTable, int alreadyEncodedCount, int toEncodeCount) {
			EncodedBlock ret = new EncodedBlock(example.MasterSequence);

			ushort[][] matrix = mMatrices[example.DataCount];

			// The block's byte offset in logTable is PartNum times the size of the full blocks.
			// For a shorter last block, that size is recovered from the table length.
			int fullCount = example.DataCount;
			if (example.PartsTotal > 1 && example.PartNum == example.PartsTotal - 1)
				fullCount = (logTable.Length / example.Length - example.DataCount) / (example.PartsTotal - 1);

			fixed (int* intLog = logTable) {
				// Caps the ids so that DataCount + Id never passes 255, the last matrix row; with
				// DataCount 3 and 250 already made, at most 3 more are produced.
				int maxToEncodeCount = 256 - example.DataCount - alreadyEncodedCount;
				if (toEncodeCount > maxToEncodeCount) toEncodeCount = maxToEncodeCount;

				for (int j = alreadyEncodedCount; j < alreadyEncodedCount + toEncodeCount; j++) {
					Packet result = new Packet();

					result.MasterSequence = example.MasterSequence;
					result.PartNum = example.PartNum;
					result.PartsTotal = example.PartsTotal;
					result.Parity = 1;
					result.DataCount = example.DataCount;
					result.Id = j;
					result.Length = example.Length;
					result.TrailingZeros = example.TrailingZeros;

					this.UnsafeParityPacket(result, matrix, intLog, fullCount);

					ret.Parity.Add(result);
					// Counts body plus header for each new packet.
					ret.ParityBytes += example.Length + mHeaderLen;
				}
			}
			return ret;
		}

		/// <summary>
		/// Encodes aLength bytes of aData into blocks of data and parity packets. aParity is the
		/// share of parity packets in each block.
		/// </summary>
		public EncodeResult UnsafeEncode(int aMasterSequence, byte[] aData, int aLength
			, short aPacketSize, short aMaxPacketsPerEncode, double aParity) {
			if (aMaxPacketsPerEncode > 192) aMaxPacketsPerEncode = 192;
			if (aMaxPacketsPerEncode > mMaxPacketsPerEncode) InitMatrices(aMaxPacketsPerEncode);

			EncodeResult eRet = new EncodeResult(aMasterSequence);

			// Example: aLength 2500 and aPacketSize 1013 give a 1000-byte body and 3 packets, the
			// last holding 500 real bytes.
			short packetBodySize = (short)(aPacketSize - mHeaderLen);
			short packetsRequired = (short)(aLength / packetBodySize);
			if (aLength % packetBodySize != 0) packetsRequired++;

			short parts = 0;
			short bestBodyPartsPerPart = 0;
			short bestLastPartsPerPart = 0;

			// Fewer packets than the cap fit in one block.
			if (packetsRequired < aMaxPacketsPerEncode) {
				bestBodyPartsPerPart = packetsRequired;
				parts = 1;
			} else {
				// Scans block sizes from the cap downward, keeping the size with the largest
				// remainder and stopping at the first exact divisor not smaller than that
				// remainder. Example: 9 packets with cap 4: size 4 leaves 1, then size 3 leaves 0,
				// so three blocks of 3.
				for (short p2 = aMaxPacketsPerEncode; p2 > 0; p2--) {
					short lastPartsPerPart = (short)(packetsRequired % p2);
					if (lastPartsPerPart > bestLastPartsPerPart) {
						bestBodyPartsPerPart = p2;
						bestLastPartsPerPart = lastPartsPerPart;
					}

					if (lastPartsPerPart == 0 && p2 >= bestLastPartsPerPart) {
						bestBodyPartsPerPart = p2;
						bestLastPartsPerPart = 0;
						break;
					}
				}

				// Example: 7 packets with cap 4 finds no acceptable divisor, ends with size 4 and
				// remainder 3, so ceil(7/4) = 2 parts of sizes 4 and 3.
				parts = (short)Math.Ceiling(((double)(packetsRequired) / (double)bestBodyPartsPerPart));
			}

			ushort[][] usMatrix;

			short currMasterPart = 0;
			// Sized for whole packets, so the padding of the last packet also gets log entries.
			int[] intLog = new int[(packetsRequired) * packetBodySize];
			fixed (byte* bytesData = aData) {
				fixed (int* intLogFixed = intLog) {
					short parityCount;
					short currBodyPartsPerPart = bestBodyPartsPerPart;
					int byteIndex;
					int byteIndexLog = 0;
					short paddingCount;
					// The step changes to the remainder size when i reaches the last short block;
					// with remainder 0 the block size never changes.
					for (int i = 0; i < packetsRequired; i += currBodyPartsPerPart) {
						// Use the After-the-party length packet if we have to
						if (i == packetsRequired - bestLastPartsPerPart) currBodyPartsPerPart = bestLastPartsPerPart;

						// Get the matrix that corresponds to this packet set
						usMatrix = mMatrices[currBodyPartsPerPart];

						byteIndex = byteIndexLog;
						int tempFrameLen = byteIndex + currBodyPartsPerPart * packetBodySize;

						// Only the final block can run past aLength; in the 2500-byte example, 0 +
						// 3 * 1000 - 2500 = 500 padding bytes.
						if (tempFrameLen > aLength) {
							paddingCount = (short)(tempFrameLen - aLength);
						} else {
							paddingCount = 0;
						}

						// Solves parity / (data + parity) = aParity for parity, rounding up: 3
						// data packets at 0.25 give 3 * 0.25 / 0.75 = 1 parity packet; at 0.5 they
						// give 3.
						parityCount = (short)Math.Ceiling(-(currBodyPartsPerPart * aParity) / (aParity - 1));

						// Keeps data plus parity within the 256 matrix rows.
						if (parityCount + currBodyPartsPerPart > 256) parityCount = (short)(256 - currBodyPartsPerPart);
						var block = new EncodedBlock(aMasterSequence);
						for (int j = 0; j < currBodyPartsPerPart; j++) {
							var result = new Packet();
							result.MasterSequence = aMasterSequence;
							result.PartNum = currMasterPart;
							result.PartsTotal = parts;
							result.Parity = 0;
							result.DataCount = currBodyPartsPerPart;
							result.Id = j;
							result.Length = packetBodySize;
							result.TrailingZeros = paddingCount;

							// Offsets use the full block size, which still locates the short last
							// block because every earlier block has that size.
							this.UnsafeParsePacket(result, bytesData, intLogFixed, bestBodyPartsPerPart, aLength);

							// Running byte offset; the next block reads its start from here when
							// computing its padding.
							byteIndexLog += packetBodySize;
							block.Data.Add(result);
							block.DataBytes += aPacketSize;
						}

						for (int k = 0; k < parityCount; k++) {
							var result = new Packet();
							result.MasterSequence = aMasterSequence;
							result.PartNum = currMasterPart;
							result.PartsTotal = parts;
							result.Parity = 1;
							result.DataCount = currBodyPartsPerPart;
							result.Id = k;
							result.Length = packetBodySize;
							result.TrailingZeros = paddingCount;

							this.UnsafeParityPacket(result, usMatrix, intLogFixed, bestBodyPartsPerPart);

							block.Parity.Add(result);
							block.ParityBytes += aPacketSize;
						}
						eRet.Blocks.Add(block);
						currMasterPart++;
					}
				}
			}

			// Kept so callers can add parity later without reparsing the data.
			eRet.LogTable = intLog;
			return eRet; 

		}

		/// <summary>
		/// Same splitting and packet layout as UnsafeEncode, but each block gets every parity row
		/// its matrix has.
		/// </summary>
		public EncodeResult UnsafeEncodeAll(int aMasterSequence, byte[] aData, int aLength
			, short aPacketSize, short aMaxPacketsPerEncode) {
			if (aMaxPacketsPerEncode > 192) aMaxPacketsPerEncode = 192;
			if (aMaxPacketsPerEncode > mMaxPacketsPerEncode) InitMatrices(aMaxPacketsPerEncode);

			EncodeResult eRet = new EncodeResult(aMasterSequence);

			short packetBodySize = (short)(aPacketSize - mHeaderLen);
			short packetsRequired = (short)(aLength / packetBodySize);
			if (aLength % packetBodySize != 0) packetsRequired++;

			short parts = 0;
			short bestBodyPartsPerPart = 0;
			short bestLastPartsPerPart = 0;

			if (packetsRequired < aMaxPacketsPerEncode) {
				bestBodyPartsPerPart = packetsRequired;
				parts = 1;
			} else {
				for (short p2 = aMaxPacketsPerEncode; p2 > 0; p2--) {
					short lastPartsPerPart = (short)(packetsRequired % p2);
					if (lastPartsPerPart > bestLastPartsPerPart) {
						bestBodyPartsPerPart = p2;
						bestLastPartsPerPart = lastPartsPerPart;
					}

					if (lastPartsPerPart == 0 && p2 >= bestLastPartsPerPart) {
						bestBodyPartsPerPart = p2;
						bestLastPartsPerPart = 0;
						break;
					}
				}

				parts = (short)Math.Ceiling(((double)(packetsRequired) / (double)bestBodyPartsPerPart));
			}

			ushort[][] usMatrix;

			short currMasterPart = 0;
			int[] intLog = new int[(packetsRequired) * packetBodySize];
			fixed (byte* bytesData = aData) {
				fixed (int* intLogFixed = intLog) {
					short parityCount;
					short currBodyPartsPerPart = bestBodyPartsPerPart;
					int byteIndex;
					int byteIndexLog = 0;
					short paddingCount;
					for (int i = 0; i < packetsRequired; i += currBodyPartsPerPart) {
						// Use the After-the-party length packet if we have to
						if (i == packetsRequired - bestLastPartsPerPart) currBodyPartsPerPart = bestLastPartsPerPart;

						// Get the matrix that corresponds to this packet set
						usMatrix = mMatrices[currBodyPartsPerPart];

						byteIndex = byteIndexLog;
						int tempFrameLen = byteIndex + currBodyPartsPerPart * packetBodySize;

						if (tempFrameLen > aLength) {
							paddingCount = (short)(tempFrameLen - aLength);
						} else {
							paddingCount = 0;
						}

						// Every remaining row: a block of 3 data packets gets 253 parity packets.
						parityCount = (short)(256 - currBodyPartsPerPart);

						var block = new EncodedBlock(aMasterSequence);
						for (int j = 0; j < currBodyPartsPerPart; j++) {
							var result = new Packet();
							result.MasterSequence = aMasterSequence;
							result.PartNum = currMasterPart;
							result.PartsTotal = parts;
							result.Parity = 0;
							result.DataCount = currBodyPartsPerPart;
							result.Id = j;
							result.Length = packetBodySize;
							result.TrailingZeros = paddingCount;

							this.UnsafeParsePacket(result, bytesData, intLogFixed, bestBodyPartsPerPart, aLength);

							byteIndexLog += packetBodySize;
							block.Data.Add(result);
							block.DataBytes += aPacketSize;
						}

						for (int k = 0; k < parityCount; k++) {
							var result = new Packet();
							result.MasterSequence = aMasterSequence;
							result.PartNum = currMasterPart;
							result.PartsTotal = parts;
							result.Parity = 1;
							result.DataCount = currBodyPartsPerPart;
							result.Id = k;
							result.Length = packetBodySize;
							result.TrailingZeros = paddingCount;

							this.UnsafeParityPacket(result, usMatrix, intLogFixed, bestBodyPartsPerPart);

							block.Parity.Add(result);
							block.ParityBytes += aPacketSize;
						}
						eRet.Blocks.Add(block);
						currMasterPart++;
					}
				}
			}

			eRet.LogTable = intLog;
			return eRet; 

		}

		#region Write helpers
		/// <summary>
		/// Fills a data packet's header and body from the input and writes the GF logs of its body
		/// into intLog.
		/// </summary>
		private  void UnsafeParsePacket(Packet p, byte* bytesData, int* intLog, int dataCount, int aTotalLength) {
			byte[] temp = new byte[p.Length + mHeaderLen];
			p.Data = temp;
			p.Parity = 0;

			// Start of this packet in the input: with full block size 4, part 1 id 2 and length
			// 1000, the offset is (4 + 2) * 1000 = 6000.
			int byteIndexData = (p.PartNum * dataCount + p.Id) * p.Length;
			
			fixed (byte* bytesTemp = temp) {
				this.UnsafeWriteHeader(bytesTemp, p);

				// The last packet copies only the bytes left in the input; the rest of the new
				// array stays zero and forms the padding.
				if (byteIndexData + p.Length > aTotalLength) {
					Common.MemCpy(bytesTemp + mHeaderLen, &bytesData[byteIndexData], aTotalLength - byteIndexData);
				} else {
					Common.MemCpy(bytesTemp + mHeaderLen, &bytesData[byteIndexData], p.Length);
				}

				int intColumn;
				// Zero has no logarithm, so -1 marks it and the parity loop skips it; a zero byte
				// adds nothing to a GF product sum.
				for (int i = byteIndexData; i < byteIndexData + p.Length; i ++) {
					intColumn = bytesTemp[i - byteIndexData + mHeaderLen];
					if (intColumn == 0) {
						intLog[i] = -1;
					} else {
						intLog[i] = GFArithmetics.GFlog[intColumn];
					}
				}
			}


		}

        /// <summary>
        /// Each parity body byte is the XOR of the matching byte of every data packet in the block,
        /// each GF-multiplied by that packet's coefficient in the packet's matrix row.
        /// Multiplication is log addition through the table from UnsafeParsePacket.
        /// </summary>
        private void UnsafeParityPacket(Packet p, ushort[][] matrix, int* intLog, int dataCount) {
			byte[] temp = new byte[p.Length + mHeaderLen];
			p.Data = temp;
			p.Parity = 1;

			// Index of the block's first data packet in the whole input.
			int currColDataBytesIndex = p.PartNum * dataCount;

            fixed (byte* bytesTemp = temp) {
                this.UnsafeWriteHeader(bytesTemp, p);
				int byteIndexData;
				int matrixByte;

				for (int i = 0; i < p.DataCount; i++) {
					byteIndexData = (currColDataBytesIndex + i) * p.Length;
					// Parity rows follow the DataCount data rows of the matrix.
					matrixByte = matrix[p.Id + p.DataCount][i];

					// A zero coefficient contributes nothing, so its whole packet is skipped.
					if (matrixByte != 0) {
						int intMatrixByte = GFArithmetics.GFlog[matrixByte];
						for (int j = 0; j < p.Length; j++) {
							int logResult = intLog[byteIndexData + j];
							if (logResult != -1) {
								logResult = intMatrixByte + logResult;
								// Wraps the summed exponents once by x_to_w - 1 so the sum indexes
								// GFilog.
								if (logResult >= GFArithmetics.x_to_w - 1) logResult = logResult - (GFArithmetics.x_to_w - 1);
								
								*(bytesTemp + (j + mHeaderLen)) ^= ((byte)GFArithmetics.GFilog[logResult]);
							}
						}
					}
				}
			}
		}
		#endregion

		#region Decode methods
		/// <summary>
		/// Shuffles by repeated random picks and empties the given list while doing so; the seed
		/// comes from the clock.
		/// </summary>
		public List<Packet> RandomizeData(List<Packet> aList) {
			Random rand = new Random((int)DateTime.Now.Ticks);
			List<Packet> ret = new List<Packet>();
			int rindex;
			int origCount = aList.Count;
			while (origCount > 0) {
				// Picks among the items still left, then shrinks the count to match the removal.
				rindex = rand.Next(origCount--);
				ret.Add(aList[rindex]);
				aList.RemoveAt(rindex);
			}
			return ret;
		}

		/// <summary>
		/// Parses back-to-back header-plus-body records, then decodes them as a list.
		/// </summary>
		public byte[] Decode(byte[] aData, int aLength) {
			List<Packet> packets = new List<Packet>();
			int curr = 0;
			while (curr < aLength) {
				Packet p = new Packet();
				int amt = ReadPacket(aData, curr, aLength - curr, ref p);
				// Stops at the first record that does not fit; the bytes after it are ignored.
				if (amt == -1) {
					break;
				} else {
					curr += amt;
					packets.Add(p);
				}
			}

			return this.Decode(packets);

		}
		/// <summary>
		/// Same parsing as Decode, but hands the packets to the pointer-based decoder.
		/// </summary>
		public byte[] UnsafeDecode(byte[] aData, int aLength) {
			List<Packet> packets = new List<Packet>();
			int curr = 0;
			while (curr < aLength) {
				Packet p = new Packet();
				int amt = ReadPacket(aData, curr, aLength - curr, ref p);
				if (amt == -1) {
					break;
				} else {
					curr += amt;
					packets.Add(p);
				}
			}

			return this.UnsafeDecode(packets);

		}

		/// <summary>
		/// Rebuilds the original bytes block by block. Blocks with too few usable packets are
		/// dropped from the output.
		/// </summary>
		public byte[] Decode(List<Packet> aPackets)
        {
            ushort[][] matrix, Inverse;
			int masterCount = 0, parityCount = 0, mdecCount = 0, xfrTot = 0, rbytes = 0;

			List<List<Packet>> parts = new List<List<Packet>>();
			List<Packet> origList = new List<Packet>();
			List<Packet> parityList = new List<Packet>();

			// Well-formed packets only, stably sorted so each part's packets end up next to each
			// other.
			aPackets = this.SortByPartNum(aPackets.FindAll(IsWellFormedPacket));

			int currPart = -1;
			int prevPart = -1;
			// Starts a new group at each change of part number.
			for (int i = 0; i < aPackets.Count; i++) {
				if (aPackets[i].PartNum != prevPart) {
					prevPart = aPackets[i].PartNum;
					parts.Add(new List<Packet>());
					currPart++;
				}

				parts[currPart].Add(aPackets[i]);
			}

			MemoryStream outS = new MemoryStream();

			while (parts.Count > 0) {
				Packet refP = null;
				origList.Clear();
				parityList.Clear();

				for (int i = 0; i < parts[0].Count; i++) {
					if (parts[0][i].Parity == 0) {
						origList.Add(parts[0][i]);
					} else {
						parityList.Add(parts[0][i]);
					}
				}

				// After sorting, equal ids sit next to each other and only the first of each is
				// kept.
				origList = sortById(origList);
				parityList = sortById(parityList);

				for (int i = 0; i < origList.Count - 1; i++) {
					if (origList[i].Id == origList[i + 1].Id) {
						// Removes the second of the pair and steps i back so the same packet is
						// compared again; ids 2, 2, 2 lose two entries.
						origList.RemoveAt(i--+1);
					}
				}

				for (int i = 0; i < parityList.Count - 1; i++) {
					if (parityList[i].Id == parityList[i + 1].Id) {
						parityList.RemoveAt(i--+1);
					}
				}


				// The block's size, length and padding are taken from the first data packet, or
				// the first parity packet if no data arrived.
				if (origList.Count != 0) {
					refP = origList[0];
				} else {
					refP = parityList[0];
				}

				// Packets that disagree with that reference on size or length are discarded.
				origList.RemoveAll(p => p.DataCount != refP.DataCount || p.Length != refP.Length);
				parityList.RemoveAll(p => p.DataCount != refP.DataCount || p.Length != refP.Length);

				masterCount = refP.DataCount;
				mdecCount = origList.Count;
				parityCount = parityList.Count;
				int aPacketSize = refP.Length;
				int trailingZeros = refP.TrailingZeros;

				parts.RemoveAt(0);


				// Fewer packets than the block's data count cannot be solved; the block's bytes
				// are left out of the output.
				if (mdecCount + parityCount < masterCount) {
					Trace.WriteLine("Lost a " + (masterCount).ToString() + " packet sequence!");
					continue;
				}

				xfrTot += masterCount;
				rbytes += (masterCount - mdecCount);
				if (masterCount - mdecCount > 0) {
					var recovered = new List<Packet>();
					int missedLength, missedIndex;
					// Lists the missing data ids: before the first received id, between each
					// neighbouring pair, and after the last. With 5 packets and ids 1 and 3
					// received, ids 0, 2 and 4 are rebuilt.
					for (int i = -1; i < mdecCount; i++) {

						if (i == -1) {
							if (mdecCount == 0) {
								missedLength = masterCount;
							} else {
								missedLength = origList[0].Id;
							}
							missedIndex = 0;
						} else if (i == mdecCount - 1) {
							missedLength = masterCount - origList[i].Id - 1;
							missedIndex = origList[i].Id + 1;
						} else {
							missedLength = origList[i + 1].Id - origList[i].Id - 1;
							missedIndex = origList[i].Id + 1;
						}

						for (int j = 0; j < missedLength; j++) {
							Packet result = new Packet();
							result.Parity = 0;
							result.DataCount = masterCount;
							result.Id = missedIndex + j;
							result.PartNum = refP.PartNum;
							result.PartsTotal = refP.PartsTotal;
							recovered.Add(result);
						}
					}

					matrix = mMatrices[masterCount];

					// Square system: the rows of the received data ids, then enough parity rows to
					// reach masterCount; any extra parity packets are not used.
					Inverse = new ushort[masterCount][];

					for (int i = 0; i < mdecCount; i++) {
						Inverse[i] = matrix[origList[i].Id];
					}

					for (int i = 0; i < masterCount - mdecCount; i++) {
						Inverse[i + mdecCount] = matrix[parityList[i].Id + masterCount];
					}

					Inverse = Matrix.GetInverse(Inverse);

					for (int j = 0; j < recovered.Count; j++) {
						Packet p = recovered[j];
						p.Data = new byte[aPacketSize];
						for (int i = 0; i < aPacketSize; i++) {
							p.Data[i] = 0;
						}

						byte[] workingData;
						// The recovered body is row p.Id of the inverse applied to the received
						// bodies, in the same order the rows were stacked.
						for (int i = 0; i < masterCount; i++) {
							if (i < mdecCount) {
								workingData = origList[i].Data;
							} else {
								workingData = parityList[i - mdecCount].Data;
							}

							int outy = Inverse[p.Id][i];

							if (outy != 0) {
								int origLogTemp = GFArithmetics.GFlog[outy];
								int temp;
								for (int k = 0; k < aPacketSize; k++) {
									temp = workingData[k];
									if (temp != 0) {
										temp = (origLogTemp + GFArithmetics.GFlog[temp]);
										if (temp >= GFArithmetics.x_to_w - 1) temp -= (GFArithmetics.x_to_w - 1);
										p.Data[k] ^= ((byte)GFArithmetics.GFilog[temp]);
									}
								}
							}
						}
					}

					// Merged and resorted so bodies are written in id order.
					origList.AddRange(recovered);
					origList = sortById(origList);
				}

				// All bodies are written whole except the last, which loses the block's padding.
				int count = origList.Count;
				for (int i = 0; i < count; i++) {
					if (i == count - 1) {
						outS.Write(origList[i].Data, 0, aPacketSize - trailingZeros);
					} else {
						outS.Write(origList[i].Data, 0, aPacketSize);
					}
				}
			}

			aPackets.Clear();

			for (int i = 0; i < parts.Count; i++) {
				aPackets.AddRange(parts[i]);
			}

			return outS.ToArray();
		}

        /// <summary>
        /// Same algorithm as Decode(List). It first strips headers from encoder-built packets,
        /// inverts with Gauss-Jordan elimination, and does the byte loops through pinned pointers.
        /// </summary>
        public byte[] UnsafeDecode(List<Packet> aPackets) {
            ushort[][] matrix, Inverse;
			int masterCount = 0, parityCount = 0, mdecCount = 0, xfrTot = 0, rbytes = 0;

			List<List<Packet>> parts = new List<List<Packet>>();
			List<Packet> origList = new List<Packet>();
			List<Packet> parityList = new List<Packet>();

			// Must precede the well-formed check, which compares Length to Data.Length.
			aPackets = this.UnsafeFixShortenedPackets(aPackets);
			aPackets = aPackets.FindAll(IsWellFormedPacket);
			aPackets = this.SortByPartNum(aPackets);

			int currPart = -1;
			int prevPart = -1;
			for (int i = 0; i < aPackets.Count; i++) {
				if (aPackets[i].PartNum != prevPart) {
					prevPart = aPackets[i].PartNum;
					parts.Add(new List<Packet>());
					currPart++;
				}
				parts[currPart].Add(aPackets[i]);
			}

			MemoryStream outS = new MemoryStream();

			while (parts.Count > 0) {
				Packet refP = null;
				origList.Clear();
				parityList.Clear();

				for (int i = 0; i < parts[0].Count; i++) {
					if (parts[0][i].Parity == 0) {
						origList.Add(parts[0][i]);
					} else {
						parityList.Add(parts[0][i]);
					}
				}

				origList = sortById(origList);
				parityList = sortById(parityList);

				for (int i = 0; i < origList.Count - 1; i++) {
					if (origList[i].Id == origList[i + 1].Id) {
						origList.RemoveAt(i--+1);
					}
				}

				for (int i = 0; i < parityList.Count - 1; i++) {
					if (parityList[i].Id == parityList[i + 1].Id) {
						parityList.RemoveAt(i--+1);
					}
				}


				if (origList.Count != 0) {
					refP = origList[0];
				} else {
					refP = parityList[0];
				}

				origList.RemoveAll(p => p.DataCount != refP.DataCount || p.Length != refP.Length);
				parityList.RemoveAll(p => p.DataCount != refP.DataCount || p.Length != refP.Length);

				masterCount = refP.DataCount;
				mdecCount = origList.Count;
				parityCount = parityList.Count;
				int aPacketSize = refP.Length;
				int trailingZeros = refP.TrailingZeros;

				parts.RemoveAt(0);


				if (mdecCount + parityCount < masterCount) {
					Trace.WriteLine("Lost a " + (masterCount).ToString() + " packet sequence!");
					continue;
				}

				xfrTot += masterCount;
				rbytes += (masterCount - mdecCount);
				if (masterCount - mdecCount > 0) {
					var recovered = new List<Packet>();
					int missedLength, missedIndex;
					for (int i = -1; i < mdecCount; i++) {

						if (i == -1) {
							if (mdecCount == 0) {
								missedLength = masterCount;
							} else {
								missedLength = origList[0].Id;
							}
							missedIndex = 0;
						} else if (i == mdecCount - 1) {
							missedLength = masterCount - origList[i].Id - 1;
							missedIndex = origList[i].Id + 1;
						} else {
							missedLength = origList[i + 1].Id - origList[i].Id - 1;
							missedIndex = origList[i].Id + 1;
						}

						for (int j = 0; j < missedLength; j++) {
							Packet result = new Packet();
							result.Parity = 0;
							result.DataCount = masterCount;
							result.Id = missedIndex + j;
							result.PartNum = refP.PartNum;
							result.PartsTotal = refP.PartsTotal;
							recovered.Add(result);
						}
					}

					matrix = mMatrices[masterCount];

					Inverse = new ushort[masterCount][];

					for (int i = 0; i < mdecCount; i++) {
						Inverse[i] = matrix[origList[i].Id];
					}

					for (int i = 0; i < masterCount - mdecCount; i++) {
						Inverse[i + mdecCount] = matrix[parityList[i].Id + masterCount];
					}

					Inverse = Matrix.GetInverseMatrixByGaussJordanElimination(Inverse);

					for (int j = 0; j < recovered.Count; j++) {
						Packet p = recovered[j];
						p.Data = new byte[aPacketSize];
						for (int i = 0; i < aPacketSize; i++) {
							p.Data[i] = 0;
						}
						// Pinned so the inner loop can write through a pointer.
						fixed (byte* bytesP = p.Data)
							for (int i = 0; i < masterCount; i++) {
								byte[] workingData;
								if (i < mdecCount) {
									workingData = origList[i].Data;
								} else {
									workingData = parityList[i - mdecCount].Data;
								}

								fixed (byte* bytesWorkingData = workingData) {
									int outy = Inverse[p.Id][i];

									if (outy != 0) {
										int origLogTemp = GFArithmetics.GFlog[outy];
										int temp;
										for (int k = 0; k < aPacketSize; k++) {
											temp = *(bytesWorkingData + k);
											if (temp != 0) {
												temp = (origLogTemp + GFArithmetics.GFlog[temp]);
												if (temp >= GFArithmetics.x_to_w - 1) temp -= (GFArithmetics.x_to_w - 1);
												bytesP[k] = (byte)(bytesP[k] ^ ((byte)GFArithmetics.GFilog[temp]));
											}
										}
									}
								}
							
							}
					}

					origList.AddRange(recovered);
					origList = sortById(origList);
				}

				int count = origList.Count;
				for (int i = 0; i < count; i++) {
					if (i == count - 1) {
						outS.Write(origList[i].Data, 0, aPacketSize - trailingZeros);
					} else {
						outS.Write(origList[i].Data, 0, aPacketSize);
					}
				}
			}

			aPackets.Clear();

			for (int i = 0; i < parts.Count; i++) {
				aPackets.AddRange(parts[i]);
			}

			// GetBuffer can be longer than what was written, so only Position bytes are copied
			// out.
			int bytesPointer = (int)outS.Position;
			byte[] asBuffer = outS.GetBuffer();
			byte[] toret = new byte[bytesPointer];
			fixed (byte* bytesOutBuf = asBuffer, bytesOutBuf2 = toret) {
				Common.MemCpy(bytesOutBuf2, bytesOutBuf, bytesPointer);
				outS.Close();
				outS.Dispose();
				return toret;
			}
		}

		/// <summary>
		/// Packets straight from the encoder carry header plus body in Data; this reparses their
		/// headers so Data holds only the body.
		/// </summary>
		private List<Packet> UnsafeFixShortenedPackets(List<Packet> aPackets) {
			int countPackets = aPackets.Count;
			for (int i = 0; i < countPackets; i++) {
				Packet unfinishedPacket = aPackets[i];
				if (unfinishedPacket.Data != null && unfinishedPacket.Length < unfinishedPacket.Data.Length) { // Data still carries its header; parse it.
					// ReadPacket rewrites every field from the embedded header and replaces Data
					// with a new body array, reading from the old array passed here.
					this.ReadPacket(unfinishedPacket.Data, 0,
						unfinishedPacket.Length + mHeaderLen, ref unfinishedPacket);
					aPackets[i] = unfinishedPacket;
				}
			}

			return aPackets;
		}

		/// <summary>
		/// Rejects packets whose fields would index outside the matrices or their own data.
		/// </summary>
		private bool IsWellFormedPacket(Packet p) {
			if (p == null || p.Data == null) return false;
			// DataCount must select a built matrix.
			if (p.DataCount < 1 || p.DataCount >= mMatrices.Count) return false;
			// With DataCount 3, data ids may be 0 to 2 and parity ids 0 to 252.
			int idLimit = p.Parity == 0 ? p.DataCount : 256 - p.DataCount;
			if (p.Id < 0 || p.Id >= idLimit) return false;
			return p.Length >= 0 && p.Length <= p.Data.Length
				&& p.TrailingZeros >= 0 && p.TrailingZeros <= p.Length;
		}
		#endregion

		#region Shared pack/unpack logic
		/// <summary>
		/// Part number, totals, flag, count and id are stored in one byte each, so only their low 8
		/// bits survive; length and padding keep 16 bits.
		/// </summary>
		private void UnsafeWriteHeader(byte* aData, Packet p) {
			UnsafeWriteHeader(aData, p.MasterSequence, (byte)p.PartNum, (byte)p.PartsTotal,
				(byte)p.Parity, (byte)p.DataCount, (byte)p.Id,
				(short)p.Length, (short)p.TrailingZeros);
		}

		private void UnsafeWriteHeader(byte* aData, Int32 aMasterSequence, byte aPartNum, byte aPartsTotal
			, byte aParity, byte aDataCount, byte aId, Int16 aLength, Int16 aZeros) {
			int index = 0;
			// Copies the integer's raw bytes, so the byte order is the machine's; ReadPacket's
			// BitConverter reads with that same order.
			Common.MemCpy(&aData[index], &aMasterSequence, 4);
			index += 4;

			aData[index++] = aParity;
			aData[index++] = aPartNum;
			aData[index++] = aPartsTotal;
			aData[index++] = aId;
			aData[index++] = aDataCount;

			Common.MemCpy(&aData[index], &aLength, 2);
			index += 2;

			Common.MemCpy(&aData[index], &aZeros, 2);
			index += 2;
		}

		/// <summary>
		/// Reads one header-plus-body record at aIndex and returns the bytes it used, or -1.
		/// </summary>
		public int ReadPacket(byte[] aData, int aIndex, int aCount, ref Packet aPacket) {
			// Not even a full header remains.
			if (aCount < mHeaderLen) return -1;

			aPacket.MasterSequence = BitConverter.ToInt32(aData, aIndex);
			aIndex += 4;

			aPacket.Parity = aData[aIndex++];
			aPacket.PartNum = aData[aIndex++];
			aPacket.PartsTotal = aData[aIndex++];
			aPacket.Id = aData[aIndex++];
			aPacket.DataCount = aData[aIndex++];
			aPacket.Length = BitConverter.ToInt16(aData, aIndex);
			aIndex += 2;

			aPacket.TrailingZeros = BitConverter.ToInt16(aData, aIndex);
			aIndex += 2;

			aPacket.Data = null;
			// On failure the header fields are already overwritten and Data is null.
			if (aPacket.Length < 0) return -1;
			if (aCount < mHeaderLen + aPacket.Length) return -1;

			// Data holds only the body, without the header.
			aPacket.Data = new byte[aPacket.Length];
			Buffer.BlockCopy(aData, aIndex, aPacket.Data, 0, aPacket.Length);


			return aPacket.Length + mHeaderLen;
		}
		#endregion

		#region Sorting

		/// <summary>
		/// Bubble sort by id on a copy; the input list is not changed, and packets with equal ids
		/// keep their order.
		/// </summary>
		private List<Packet> sortById(List<Packet> aPackets) {
			List<Packet> ret = new List<Packet>();
			ret.AddRange(aPackets);
			bool swapStatus;
			do {
				swapStatus = false;
				for (int i = 0; i < aPackets.Count - 1; i++) {
					if (ret[i].Id > ret[i + 1].Id) {
						Packet p = ret[i];
						ret.RemoveAt(i);
						ret.Insert(i + 1, p);
						swapStatus = true;
					}
				}
			} while (swapStatus);

			return ret;
		}

		/// <summary>
		/// Same stable copy-and-sort as sortById, keyed on part number; Decode relies on it to
		/// group packets by part.
		/// </summary>
		private List<Packet> SortByPartNum(List<Packet> aPackets) {
			List<Packet> ret = new List<Packet>();
			ret.AddRange(aPackets);
			bool swapStatus;
			do {
				swapStatus = false;
				for (int i = 0; i < aPackets.Count - 1; i++) {
					if (ret[i].PartNum > ret[i + 1].PartNum) {
						Packet p = ret[i];
						ret.RemoveAt(i);
						ret.Insert(i + 1, p);
						swapStatus = true;
					}
				}
			} while (swapStatus);

			return ret;
		}

		#endregion

		#endregion
	}
}
