/*
 * Compresses and decompresses byte arrays with an LZ-style scheme that stores either literal bytes
 * or two-byte back-references to the previous 4095 bytes. The compressor finds matches by hashing
 * three-byte sequences into a table of recent positions. Items come in groups of 16, each group
 * led by a 16-bit control word with one bit per item, and the whole block starts with a 4-byte
 * header whose first byte is 1 when the data is stored uncompressed. The public methods copy
 * arrays into pinned scratch buffers, run the pointer routine, and copy the result back.
 */
using System.IO;

namespace Msc1302 {
public class Msc {
    /// <summary>
    /// Copies forward one byte at a time; a count of zero copies nothing.
    /// </summary>
    private unsafe void CopyBytes(byte* source, byte* destination, ulong count) {
        byte* from = source;
        byte* to = destination;
        ulong copied = 0UL;
        while (copied < count) {
            *to = *from;
            to++;
            from++;
            copied += 1;
        }
    }

    /// <summary>
    /// Returns the number of bytes written to destination, header included.
    /// </summary>
    private unsafe ulong CompressBlock(byte* source, ulong length, byte* destination) {
        // Each slot keeps the address of the last input position whose first three bytes hashed
        // there.
        ulong* hashTable = stackalloc ulong[4096];
        byte* input = source;
        byte* output = destination;
        byte* candidate;
        byte* current;
        int controlBits = 0;
        int controlCount = 0;
        byte* controlWord;
        uint remaining;
        uint hash;
        ulong offset;
        ulong matchLength;
        int tailHandled;
        // Once output passes the input length, compression is no longer saving space.
        byte* outputLimit = destination + length;
        byte* inputEnd = source + length;
        byte* inputEnd16 = inputEnd - 16;
        // Near the end only one item is produced per pass, and within 16 bytes of the end only
        // literals, because matching reads up to 16 bytes ahead.
        byte* inputEnd256 = inputEnd - 256;
        *output = 0;
        output += 4;
        controlWord = output;
        output += 2;
        for (;;) {
            remaining = 16u;
            tailHandled = 0;
            // Falls back to the stored form: header byte 1, then the raw input, returning length +
            // 4.
            if (output > outputLimit) {
                CopyBytes(source, destination + 4, length);
                *destination = 1;
                return length + 4UL;
            }
            if (input > inputEnd256) {
                remaining = 1u;
                if (input > inputEnd16) {
                    if (input == inputEnd) {
                        break;
                    }
                    *output++ = *input++;
                    controlBits >>= 1;
                    controlCount++;
                    tailHandled = 1;
                }
            }
            if (tailHandled == 0) {
                do {
                    // Mixes the next three bytes into a 12-bit index, 0 to 4095.
                    hash = ((40543u * (((((uint)input[0] << 4) ^ input[1]) << 4) ^ input[2])) >> 4) & 4095u;
                    candidate = (byte*)hashTable[hash];
                    current = input;
                    hashTable[hash] = (ulong)input;
                    offset = (ulong)(current - candidate);
                    // The offset must fit in 12 bits and be nonzero, the candidate must lie inside
                    // this block, and the first three bytes must agree.
                    if (offset <= 4095UL && candidate >= source && offset != 0UL
                        && *candidate++ == *current++ && *candidate++ == *current++ && *candidate++ == *current++) {
                        // Matches stop at 16 bytes, so the length is 3 to 16 and length - 1 fits
                        // in four bits.
                        while (current < input + 16 && *candidate == *current) {
                            candidate++;
                            current++;
                        }
                        matchLength = (ulong)(current - input);
                        *output++ = (byte)(((offset & 3840UL) >> 4) + (matchLength - 1UL));
                        *output++ = (byte)offset;
                        input += matchLength;
                        // Bits enter at bit 15 and shift down, so after 16 items the first item
                        // sits in bit 0, where the decoder reads first.
                        controlBits = (controlBits >> 1) | 0x8000;
                        controlCount++;
                    } else {
                        *output++ = *input++;
                        controlBits >>= 1;
                        controlCount++;
                    }
                } while (--remaining != 0u);
            }
            // Writes the full control word low byte first and reserves two bytes for the next one.
            if (controlCount == 16) {
                *controlWord = (byte)controlBits;
                controlWord[1] = (byte)(controlBits >> 8);
                controlWord = output;
                output += 2;
                controlBits = controlCount = 0;
            }
        }
        // Moves a partial group's bits down to bit 0; with 3 items the word shifts by 13.
        controlBits >>= 16 - controlCount;
        *(controlWord++) = (byte)controlBits;
        *(controlWord++) = (byte)(controlBits >> 8);
        // Drops a reserved control word that no item followed.
        if (controlWord == output) {
            output -= 2;
        }
        return (ulong)(output - destination);
    }

    private unsafe ulong DecompressBlock(byte* source, ulong length, byte* destination) {
        uint bitsLeft = 0;
        uint controlBits = 0;
        byte* input = source + 4;
        byte* output = destination;
        byte* inputEnd = source + length;
        ulong result;
        // The 4-byte header must be present.
        if (length < 4UL) {
            throw new InvalidDataException("Compressed block is too short.");
        }
        if (*source == 1) {
            CopyBytes(source + 4, destination, length - 4UL);
            result = length - 4UL;
        } else {
            while (input != inputEnd) {
                // Every 16 items a new little-endian control word is read.
                if (bitsLeft == 0) {
                    if (inputEnd - input < 2) {
                        throw new InvalidDataException("Compressed block is truncated.");
                    }
                    controlBits = *(input++);
                    controlBits |= (uint)*(input++) << 8;
                    bitsLeft = 16;
                }
                if (input == inputEnd) {
                    throw new InvalidDataException("Compressed block is truncated.");
                }
                if ((controlBits & 1) != 0) {
                    if (inputEnd - input < 2) {
                        throw new InvalidDataException("Compressed block is truncated.");
                    }
                    int offset = (*input & 240) << 4;
                    int count = 1 + (*(input++) & 15);
                    offset += *(input++) & 0xff;
                    // The offset may not be zero or reach before the start of the output.
                    if (offset == 0 || offset > output - destination) {
                        throw new InvalidDataException("Compressed block has an invalid back-reference.");
                    }
                    // Copying forward lets a reference overlap its own output, so offset 1 with
                    // count 5 repeats the last byte five times.
                    byte* from = output - offset;
                    while (count-- != 0) {
                        *(output++) = *(from++);
                    }
                } else {
                    *(output++) = *(input++);
                }
                controlBits >>= 1;
                bitsLeft--;
            }
            result = (ulong)(output - destination);
        }
        return result;
    }

    private unsafe ulong CompressArray(byte[] source, ulong length, byte[] destination) {
        int index;
        // The extra 64 bytes leave room for the 4-byte stored header and for writes past
        // outputLimit before the check at the top of the loop catches them.
        fixed (byte* input = new byte[(int)length], output = new byte[(int)length + 64]) {
            index = 0;
            while (index < (int)length) {
                input[index] = source[index];
                index++;
            }
            ulong written = CompressBlock(input, length, output);
            int position;
            position = 0;
            while (position < (int)written) {
                destination[position] = output[position];
                position++;
            }
            return written;
        }
    }

    public ulong Compress(byte[] entrada, ulong tamanho, byte[] saida) {
        return CompressArray(entrada, tamanho, saida);
    }

    private unsafe ulong DecompressArray(byte[] source, ulong length, byte[] destination) {
        int index;
        // The output scratch holds up to ten times the compressed length; destination must hold
        // every byte written.
        fixed (byte* input = new byte[(int)length], output = new byte[10 * (int)length]) {
            index = 0;
            while (index < (int)length) {
                input[index] = source[index];
                index++;
            }
            ulong written = DecompressBlock(input, length, output);
            int position;
            position = 0;
            while (position < (int)written) {
                destination[position] = output[position];
                position++;
            }
            return written;
        }
    }

    public ulong UCMP2408(byte[] entrada, ulong tamanho, byte[] saida) {
        return DecompressArray(entrada, tamanho, saida);
    }
}
}
