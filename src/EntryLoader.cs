/*
 * Locates the name/hash entry for a data file in an index file, then turns the diffgram XML
 * embedded in that data file into history records. LoadEntriesForFile drives the flow. It picks
 * one of three index readers from the prefix of the data file's upper-cased name, finds the entry
 * whose first string matches the name stem, and maps its second string through
 * SymbolMap.GetDisplayName. It then copies the embedded block to a temporary file with
 * ExtractEmbeddedFile, parses it with DecodeEntries and deletes the temporary file. The three
 * readers share one scheme: find a fixed byte marker, skip a fixed offset, then walk records of
 * byte pairs and length-prefixed strings until a read reaches end of stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// Reads entry lists and history records from data files
/// </summary>
internal sealed class EntryLoader {
    #region Public Methods

    /// <summary>
    /// Reads name pairs from an index file of the first layout
    /// </summary>
    /// <param name="datFile">Path to the index file</param>
    /// <returns></returns>
    internal static List<FilePair> ReadFormatOneEntries( string datFile ) {
        // Marker bytes spelling "scripCode". Records are located relative to the first place these
        // nine bytes appear in sequence.
        byte[] rnData = { ( byte )'s', ( byte )'c', ( byte )'r', ( byte )'i', ( byte )'p', ( byte )'C', ( byte )'o', ( byte )'d', ( byte )'e' };
        // FileShare.ReadWrite lets the index be opened while another process still holds it open
        // for writing. The using block disposes the stream on every return path, including the
        // early returns inside the record loop.
        using ( FileStream fileStream = new FileStream( datFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ) {
        Int32 b;
        Int32 i;
        Int32 lenBLock;
        int locBST = 0;
        Int64 pos = 0;
        bool fndST = false;
        int blockInd = 0;
        List<FilePair> files = new List<FilePair>();
        // Matches the marker one byte at a time. A matching byte advances locBST, and any other
        // byte resets it to zero. The loop ends either when all nine bytes have matched in a row
        // or at end of stream. In the first case the stream is left just past the marker's last
        // byte.
        do {
            i = fileStream.ReadByte();
            if ( i < 0 )
                break;
            if ( rnData[ locBST ] == i ) {
                locBST++;
            } else {
                locBST = 0;
            }
        } while ( locBST < rnData.Length );
        // fndST is false when end of stream came first. No records are then read, and an empty
        // list is returned.
        fndST = locBST == rnData.Length;

        if ( fndST ) {
            pos = fileStream.Position;
            // Skips 115 bytes from the byte after the marker to reach the first record. The
            // readers for the other two layouts use 97 and 29 here.
            fileStream.Seek( pos + 115, SeekOrigin.Begin );
            // Each pass reads one record: a three-pair header and the kept name string, a
            // three-pair header and the kept hash string, then five skipped strings with three- or
            // five-pair headers, and a 13-byte gap. End of stream in a header breaks out of the
            // loop, and end of stream inside a string returns at once. Both paths return the pairs
            // added so far.
            while ( true ) {
                lenBLock = 0;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                // Only the first record is checked: its first byte pair must contain a 6 in at
                // least one of its two bytes, or reading stops before anything is added. blockInd
                // is nonzero for every later record, so those records skip this check.
                if ( b < 0 || ( blockInd == 0 && i != 6 && b != 6 ) )
                    break;
                // Two more pairs follow. Only the second byte of the last pair is kept, as the
                // length of the string that follows, so a string holds at most 255 characters.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                // Each byte becomes one char by its numeric value, so no text encoding is applied.
                // A length byte of zero gives an empty string.
                char[] textBlock = new char[lenBLock];
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                    textBlock[s] = ( char )b;
                }
                
                string fileName = new string( textBlock );

                // The second kept string has the same three-pair header, with its length in the
                // final byte.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                textBlock = new char[lenBLock];
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                    textBlock[s] = ( char )b;
                }

                string hexCRC32 = new string( textBlock );

                // A pair is added only after both of its strings have been fully read.
                // LoadEntriesForFile compares the first string with the data file's name stem and
                // passes the second to SymbolMap.GetDisplayName.
                FilePair file = new FilePair( fileName, hexCRC32 );
                files.Add( file );

                // The rest of the record is skipped with the same pattern: header pairs are read
                // and ignored, then a length byte is read and that many bytes are discarded. Here
                // a three-pair header precedes the first skipped string.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;

                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                }

                // Five pairs precede this length byte, unlike the three-pair headers around it.
                // For example, a final byte of 12 makes the loop below discard 12 bytes.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;

                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                }

                // Three-pair header, then another discarded string.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                }

                // A second five-pair header, followed by a discarded string.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                }

                // Last skipped string of the record, behind a three-pair header.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                }

                // Jumps 13 bytes to the next record's first pair. Seeking past the end of the
                // stream is allowed; the next ReadByte then returns -1 and the loop ends normally.
                pos = fileStream.Position;
                fileStream.Seek( pos + 13, SeekOrigin.Begin );
                // Counts the records read, so the check on the first pair applies only to record
                // zero.
                blockInd++;
            }
        }
        return files;
        }
    }

    /// <summary>
    /// Reads name pairs from an index file of the second layout
    /// </summary>
    /// <param name="datFile">Path to the index file</param>
    /// <returns></returns>
    internal static List<FilePair> ReadFormatTwoEntries( string datFile ) {
        // Same marker and byte-by-byte search as ReadFormatOneEntries. Only the start offset and
        // the part of each record after the two kept strings differ.
        byte[] rnData = { ( byte )'s', ( byte )'c', ( byte )'r', ( byte )'i', ( byte )'p', ( byte )'C', ( byte )'o', ( byte )'d', ( byte )'e' };
        using ( FileStream fileStream = new FileStream( datFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ) {
        Int32 b;
        Int32 i;
        Int32 lenBLock;
        int locBST = 0;
        Int64 pos = 0;
        bool fndST = false;
        int blockInd = 0;
        List<FilePair> files = new List<FilePair>();
        do {
            i = fileStream.ReadByte();
            if ( i < 0 )
                break;
            if ( rnData[locBST] == i ) {
                locBST++;
            } else {
                locBST = 0;
            }
        } while ( locBST < rnData.Length );
        // If the marker is missing, the method returns an empty list without reading records.
        fndST = locBST == rnData.Length;

        if ( fndST ) {
            pos = fileStream.Position;
            // In this layout 97 bytes separate the end of the marker from the first record.
            fileStream.Seek( pos + 97, SeekOrigin.Begin );
            while ( true ) {
                lenBLock = 0;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                // Same first-record check: at least one byte of the opening pair must be 6.
                if ( b < 0 || ( blockInd == 0 && i != 6 && b != 6 ) )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                // As in the other readers, the length is the second byte of the third header pair,
                // at most 255.
                lenBLock = b;
                char[] textBlock = new char[lenBLock];
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                    textBlock[s] = ( char )b;
                }

                string fileName = new string( textBlock );

                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                textBlock = new char[lenBLock];
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                    textBlock[s] = ( char )b;
                }

                string hexCRC32 = new string( textBlock );
                // Both kept strings are complete at this point, so the pair is added before the
                // variable tail is read. A truncated tail still leaves this pair in the result.
                FilePair file = new FilePair( fileName, hexCRC32 );
                files.Add( file );

                // The byte after the second string selects one of two tails. When it is 6, it and
                // its partner byte open a three-pair header, and two strings are skipped.
                // Otherwise 4 bytes are jumped over, and one string behind a three-pair header is
                // skipped.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                if ( i == 6 ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        break;
                    // Two more pairs complete the header that began with the 6. The last byte read
                    // gives the length of the first skipped string.
                    i = fileStream.ReadByte();
                    if ( i < 0 )
                        break;
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        break;
                    i = fileStream.ReadByte();
                    if ( i < 0 )
                        break;
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        break;
                    lenBLock = b;

                    for ( int s = 0; s < lenBLock; s++ ) {
                        b = fileStream.ReadByte();
                        if ( b < 0 )
                            return files;
                    }

                    // Second string of this tail, behind its own three-pair header.
                    i = fileStream.ReadByte();
                    if ( i < 0 )
                        break;
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        break;
                    i = fileStream.ReadByte();
                    if ( i < 0 )
                        break;
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        break;
                    i = fileStream.ReadByte();
                    if ( i < 0 )
                        break;
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        break;
                    lenBLock = b;
                    for ( int s = 0; s < lenBLock; s++ ) {
                        b = fileStream.ReadByte();
                        if ( b < 0 )
                            return files;
                    }
                } else {
                    // The byte just read, plus the 4 bytes skipped here, take the place of the
                    // longer tail above.
                    pos = fileStream.Position;
                    fileStream.Seek( pos + 4, SeekOrigin.Begin );

                    i = fileStream.ReadByte();
                    if ( i < 0 )
                        break;
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        break;
                    i = fileStream.ReadByte();
                    if ( i < 0 )
                        break;
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        break;
                    i = fileStream.ReadByte();
                    if ( i < 0 )
                        break;
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        break;
                    lenBLock = b;
                    for ( int s = 0; s < lenBLock; s++ ) {
                        b = fileStream.ReadByte();
                        if ( b < 0 )
                            return files;
                    }
                }

                // Both tails rejoin here. The stream jumps 8 bytes, and then three strings are
                // skipped, each behind a three-pair header.
                pos = fileStream.Position;
                fileStream.Seek( pos + 8, SeekOrigin.Begin );

                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                }


                // Second of the three trailing strings.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                }

                // Third trailing string. After it, only the fixed gap to the next record remains.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                }

                // A 9-byte gap leads to the next record. Seeking past the end makes the next read
                // return -1 and ends the loop.
                pos = fileStream.Position;
                fileStream.Seek( pos + 9, SeekOrigin.Begin );
                blockInd++;
            }
        }

        return files;
        }
    }

    /// <summary>
    /// Reads name pairs from an index file of the third layout
    /// </summary>
    /// <param name="datFile">Path to the index file</param>
    /// <returns></returns>
    internal static List<FilePair> ReadFormatThreeEntries( string datFile ) {
        // Shortest of the three layouts. Each record holds the two kept strings and one skipped
        // string, followed by a 9-byte gap.
        byte[] rnData = { ( byte )'s', ( byte )'c', ( byte )'r', ( byte )'i', ( byte )'p', ( byte )'C', ( byte )'o', ( byte )'d', ( byte )'e' };
        using ( FileStream fileStream = new FileStream( datFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) ) {
        Int32 b;
        Int32 i;
        Int32 lenBLock;
        int locBST = 0;
        Int64 pos = 0;
        bool fndST = false;
        int blockInd = 0;
        List<FilePair> files = new List<FilePair>();
        do {
            i = fileStream.ReadByte();
            if ( i < 0 )
                break;
            if ( rnData[locBST] == i ) {
                locBST++;
            } else {
                locBST = 0;
            }
        } while ( locBST < rnData.Length );
        fndST = locBST == rnData.Length;

        if ( fndST ) {
            pos = fileStream.Position;
            // Here 29 bytes separate the end of the marker from the first record.
            fileStream.Seek( pos + 29, SeekOrigin.Begin );
            while ( true ) {
                lenBLock = 0;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                // Only the first record must open with a pair containing a 6.
                if ( b < 0 || ( blockInd == 0 && i != 6 && b != 6 ) )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                char[] textBlock = new char[lenBLock];
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                    textBlock[s] = ( char )b;
                }

                string fileName = new string( textBlock );

                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;
                textBlock = new char[lenBLock];
                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                    textBlock[s] = ( char )b;
                }

                string hexCRC32 = new string( textBlock );

                // The pair is added once both strings are read. A file cut off later in the record
                // still yields it.
                FilePair file = new FilePair( fileName, hexCRC32 );
                files.Add( file );

                // A single trailing string, behind a three-pair header, is discarded.
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                i = fileStream.ReadByte();
                if ( i < 0 )
                    break;
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                lenBLock = b;

                for ( int s = 0; s < lenBLock; s++ ) {
                    b = fileStream.ReadByte();
                    if ( b < 0 )
                        return files;
                }

                // Moves 9 bytes to the next record. blockInd turns off the first-record check for
                // all later passes.
                pos = fileStream.Position;
                fileStream.Seek( pos + 9, SeekOrigin.Begin );
                blockInd++;
            }
        }

        return files;
        }
    }

    /// <summary>
    /// Copies the embedded diffgram block of a file into a temporary file
    /// </summary>
    /// <param name="file">File containing the embedded block</param>
    /// <returns>Path of the temporary file, or null</returns>
    internal static string ExtractEmbeddedFile( string file ) {
        string cSFilePath = null;
        // Opening and closing tag bytes of the diffgram element. The opening pattern stops before
        // '>', so it matches the tag whatever attributes follow its name. It is 16 bytes long,
        // which the start-position arithmetic below depends on.
        byte[] inBTA = { ( byte )'<', ( byte )'d', ( byte )'i', ( byte )'f', ( byte )'f', ( byte )'g', ( byte )'r', ( byte )':', ( byte )'d', ( byte )'i', ( byte )'f', ( byte )'f', ( byte )'g', ( byte )'r', ( byte )'a', ( byte )'m' };
        byte[] outBTA = { ( byte )'<', ( byte )'/', ( byte )'d', ( byte )'i', ( byte )'f', ( byte )'f', ( byte )'g', ( byte )'r', ( byte )':', ( byte )'d', ( byte )'i', ( byte )'f', ( byte )'f', ( byte )'g', ( byte )'r', ( byte )'a', ( byte )'m', ( byte )'>', };
        // The data file stream is not wrapped in using. It is closed either just before the
        // temporary file is written or by the final Close.
        FileStream fileStream = new FileStream( file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite );
        Int32 b;
        long startPos = 0;
        long endPos = 0;
        bool fnd = false;
        int ln = 0;
        // Same byte-by-byte matching as the index readers, here for the opening tag. It ends at
        // end of stream if the tag never appears.
        do {
            b = fileStream.ReadByte();
            if ( b < 0 )
                break;
            if ( inBTA[ln] == b ) {
                ln++;
            } else {
                ln = 0;
            }
        } while ( ln < inBTA.Length );
        fnd = ln == inBTA.Length;
        if ( fnd ) {
            // The stream sits just past the 16-byte opening pattern, so subtracting 16 puts
            // startPos on its '<'. For example, a tag starting at offset 1000 leaves the position
            // at 1016, and startPos becomes 1000.
            startPos = fileStream.Position - 16;
            ln = 0;
            // Scanning continues from after the opening pattern to the end of the closing tag.
            do {
                b = fileStream.ReadByte();
                if ( b < 0 )
                    break;
                if ( outBTA[ln] == b ) {
                    ln++;
                } else {
                    ln = 0;
                }
            } while ( ln < outBTA.Length );
            // The copy goes ahead whether the closing scan matched or reached end of stream. In
            // the second case endPos is the stream length.
            fnd = true;
            if ( fnd ) {
                // After a match, endPos is just past the closing '>', so the copied range holds
                // both tags in full. For example, a block starting at 1000 and ending at 5000
                // gives 4000 bytes.
                endPos = fileStream.Position;
                int size = ( int )( endPos - startPos );
                byte[] b_Arr = new byte[size];
                fileStream.Seek( startPos, SeekOrigin.Begin );
                // A single Read call is made. The block is written out only if that call returned
                // every requested byte; otherwise cSFilePath stays null.
                int readed = fileStream.Read( b_Arr, 0, size );
                if ( readed == size ) {
                    fileStream.Close();
                    // GetTempFileName creates an empty file with a unique name. Writing the block
                    // into it gives a standalone XML file, which LoadEntriesForFile deletes after
                    // parsing.
                    cSFilePath = Path.GetTempFileName();
                    fileStream = new FileStream( cSFilePath, FileMode.OpenOrCreate );
                    fileStream.Write( b_Arr, 0, size );
                    fileStream.Close();
                }
            }
        }
        // Closes the data file when no block was copied; a second Close does nothing.
        fileStream.Close();

        // Null when the opening tag was not found or the read came up short. Otherwise it is the
        // path of a temporary file that the caller must delete.
        return cSFilePath;
    }

    /// <summary>
    /// Loads the history records stored in a data file
    /// </summary>
    /// <param name="hash">Folder holding the index files</param>
    /// <param name="datFile">Path to the data file</param>
    /// <returns></returns>
    internal static List<HistoryRecord> LoadEntriesForFile( string hash, string datFile ) {
        // The upper-cased file name is used twice: its prefix selects the index layout, and its
        // stem is the lookup key.
        string format = Path.GetFileName( datFile ).ToUpper();
        string cSFilePath = null;
        string fileHash = null;
        string fileName = null;
        string cSFileName = null;
        string hashFilePath = null;
        List<HistoryRecord> mFcEnts = null;
        List<FilePair> mFcFiles = null;

        Logger.WriteMessage( LogLevel.Info, StringTable.LookupString( 130617874 ) );

        // Get the file name without prefix and extension
        fileName = format.Substring( 2 );
        // The key is the name after its first two characters, cut at the first dot. For
        // "ABXYZ.DAT" the key is "XYZ". A dot at index 0 of the remainder is not cut. A name
        // shorter than two characters makes Substring throw ArgumentOutOfRangeException.
        int indPnt = fileName.IndexOf( '.' );
        if ( indPnt > 0 )
            fileName = fileName.Substring( 0, indPnt );


        // Each branch tests a name prefix from the string table. It picks the symbol later passed
        // to DecodeEntries, an index file inside the hash folder, and the reader for that index.
        // Branches are tried in order, so the first matching prefix wins. Two branches use the
        // first layout, two the third and one the second, and the last three share one symbol.
        if ( format.StartsWith( StringTable.LookupString( 130620556 ) ) ) {
            cSFileName = StringTable.LookupString( 130620576 );
            hashFilePath = StringTable.LookupString( 130617914 );
            hashFilePath = Path.Combine( hash, hashFilePath );
            // A missing index file is only logged. mFcFiles then stays null, and the method
            // returns null.
            if ( !File.Exists( hashFilePath ) ) {
                Logger.WriteMessage( LogLevel.Error, StringTable.LookupString( 130618324 ) );
            } else {
                mFcFiles = ReadFormatOneEntries( hashFilePath );
            }
        } else if ( format.StartsWith( StringTable.LookupString( 130620651 ) ) ) {
            cSFileName = StringTable.LookupString( 130620606 );
            hashFilePath = StringTable.LookupString( 130618315 );
            hashFilePath = Path.Combine( hash, hashFilePath );
            if ( !File.Exists( hashFilePath ) ) {
                Logger.WriteMessage( LogLevel.Error, StringTable.LookupString( 130618341 ) );
            } else {
                mFcFiles = ReadFormatThreeEntries( hashFilePath );
            }
        } else if ( format.StartsWith( StringTable.LookupString( 130620562 ) ) ) {
            cSFileName = StringTable.LookupString( 130629612 );
            hashFilePath = StringTable.LookupString( 130618264 );
            hashFilePath = Path.Combine( hash, hashFilePath );
            if ( !File.Exists( hashFilePath ) ) {
                Logger.WriteMessage( LogLevel.Error, StringTable.LookupString( 130618250 ) );
            } else {
                mFcFiles = ReadFormatThreeEntries( hashFilePath );
            }
        } else if ( format.StartsWith( StringTable.LookupString( 130620599 ) ) ) {
            cSFileName = StringTable.LookupString( 130629612 );
            hashFilePath = StringTable.LookupString( 130618281 );
            hashFilePath = Path.Combine( hash, hashFilePath );
            if ( !File.Exists( hashFilePath ) ) {
                Logger.WriteMessage( LogLevel.Error, StringTable.LookupString( 130618203 ) );
            } else {
                mFcFiles = ReadFormatOneEntries( hashFilePath );
            }
        } else if ( format.StartsWith( StringTable.LookupString( 130620549 ) ) ) {
            cSFileName = StringTable.LookupString( 130629612 );
            hashFilePath = StringTable.LookupString( 130618238 );
            hashFilePath = Path.Combine( hash, hashFilePath );
            if ( !File.Exists( hashFilePath ) ) {
                Logger.WriteMessage( LogLevel.Error, StringTable.LookupString( 130618216 ) );
            } else {
                mFcFiles = ReadFormatTwoEntries( hashFilePath );
            }
        } else {
            // An unknown prefix is logged and also leads to a null result.
            Logger.WriteMessage( LogLevel.Error, StringTable.LookupString( 130618127 ) );
        }

        // The first entry whose first string equals the key, ignoring case, supplies the hash.
        // Later entries with the same name are never looked at.
        if ( mFcFiles != null ) {
            foreach ( FilePair mFcFile in mFcFiles ) {
                if ( string.Compare( fileName, mFcFile.first, true ) == 0 ) {
                    fileHash = mFcFile.second;
                    break;
                }
            }

            // With no matching entry, the result is logged at info level and null is returned
            // without the data file being opened.
            if ( fileHash == null ) {
                Logger.WriteMessage( LogLevel.Info, StringTable.LookupString( 130618587 ) );
            } else {
                // The stored second string is replaced by its display name, which DecodeEntries
                // writes into each record as its name.
                fileHash = SymbolMap.GetDisplayName( fileHash );

                // ExtractEmbeddedFile may return null. File.Exists is false for a null path, so
                // DecodeEntries then logs an error and returns null.
                cSFilePath = ExtractEmbeddedFile( datFile );
                // Any exception from parsing, including XML load errors, is logged and swallowed,
                // which leaves mFcEnts null. The finally block deletes the temporary file on every
                // path.
                try {
                    mFcEnts = DecodeEntries( cSFilePath, fileHash, cSFileName );
                } catch ( Exception ex ) {
                    Logger.LogExceptionWithMessage( StringTable.LookupString( 130618618 ), ex );
                } finally {
                    if ( cSFilePath != null ) {
                        File.Delete( cSFilePath );
                    }
                }
            }
        }

        Logger.WriteMessage( LogLevel.Info, StringTable.LookupString( 130618512 ) );

        // Null on each failure path. A non-null list may still be empty when no matching elements
        // were found or every record failed to parse.
        return mFcEnts;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Parses the history records of an extracted XML file
    /// </summary>
    /// <param name="mFcEntsFile"></param>
    /// <param name="fileHash"></param>
    /// <param name="vRFileName"></param>
    /// <returns></returns>
    private static List<HistoryRecord> DecodeEntries( string mFcEntsFile, string fileHash, string vRFileName ) {
        // Parses the extracted XML and builds one record per matching element. Fields come from
        // child elements identified by string-table names.
        Logger.WriteMessage( LogLevel.Info, StringTable.LookupString( 130618555 ) );

        List<HistoryRecord> mFcEnts = null;
        XmlDocument xMLDocument;
        XmlNodeList xMLNodeList;
        HistoryRecord mFcEnt;

        if ( !File.Exists( mFcEntsFile ) ) {
            Logger.WriteMessage( LogLevel.Error, StringTable.LookupString( 130618447 ), mFcEntsFile );
        } else {
            // The list is created only when the file exists. A missing file therefore gives null,
            // while a file with no usable records gives an empty list.
            mFcEnts = new List<HistoryRecord>();
            xMLDocument = new XmlDocument();
            // With XmlResolver set to null, Load does not fetch external resources such as DTDs or
            // external entities referenced by the document.
            xMLDocument.XmlResolver = null;
            xMLDocument.Load( mFcEntsFile );
            // GetElementsByTagName finds matching elements anywhere in the document, in document
            // order. Each one becomes at most one record.
            xMLNodeList = xMLDocument.GetElementsByTagName( StringTable.LookupString( 130618466 ) );
            if ( xMLNodeList == null || xMLNodeList.Count == 0 ) {
                Logger.WriteMessage( LogLevel.Error, StringTable.LookupString( 130618387 ) );
            } else {
                foreach ( XmlNode xMLNode2 in xMLNodeList ) {
                    // Each record is pre-filled with the caller's display name and symbol. Child
                    // elements then fill the time and price fields by case-insensitive name
                    // matching, and children with other names are ignored.
                    mFcEnt = new HistoryRecord();

                    mFcEnt.SetName( fileHash );
                    mFcEnt.SetSymbol( vRFileName );

                    // A parse failure in any child discards only this record: it is logged, never
                    // added, and the loop goes on to the next element.
                    try {
                        XmlNodeList xMLNodeList2 = xMLNode2.ChildNodes;
                        foreach ( XmlNode xmlNode3 in xMLNodeList2 ) {
                            if ( string.Compare( xmlNode3.Name, StringTable.LookupString( 130618405 ), true ) == 0 ) {
                                // The date text is read by fixed positions: characters 0 to 3 are
                                // the year, 4 to 5 the month, and the rest the day. An eight-digit
                                // text splits 4, 2 and 2. Text shorter than six characters throws,
                                // and the record is dropped.
                                string date = xmlNode3.InnerText;

                                string year = date.Substring( 0, 4 );
                                string month = date.Substring( 4, 2 );
                                string day = date.Substring( 6 );

                                int iYear = int.Parse( year );
                                int iMonth = int.Parse( month );
                                int iDay = int.Parse( day );

                                // Values are cast to the setter types without range checks. The
                                // setters receive whatever numbers the text held.
                                mFcEnt.SetYear( ( ushort )iYear );
                                mFcEnt.SetMonth( ( byte )iMonth );
                                mFcEnt.SetDay( ( byte )iDay );
                            } else if ( string.Compare( xmlNode3.Name, StringTable.LookupString( 130618410 ), true ) == 0 ) {
                                // The time text needs at least three colon-separated parts,
                                // hour:minute:second. With fewer parts, indexing throws
                                // IndexOutOfRangeException and the record is dropped. Any extra
                                // parts are ignored.
                                string time = xmlNode3.InnerText;

                                string[] parts = time.Split( ':' );

                                int iHour = int.Parse( parts[0] );
                                int iMinute = int.Parse( parts[1] );
                                int iSecond = int.Parse( parts[2] );

                                mFcEnt.SetHour( ( byte )iHour );
                                mFcEnt.SetMinute( ( byte )iMinute );
                                mFcEnt.SetSecond( ( byte )iSecond );

                                // Millisecond and sequence are set to zero only when a time
                                // element is present. If a record has none, the setters are never
                                // called.
                                mFcEnt.SetMillisecond( ( UInt16 )0 );
                                mFcEnt.SetSequence( ( UInt16 )0 );
                            } else if ( string.Compare( xmlNode3.Name, StringTable.LookupString( 130618847 ), true ) == 0 ) {
                                // Volume and the four prices are parsed with the invariant
                                // culture, so '.' is the decimal separator whatever the machine's
                                // regional settings. "12.5" gives 12.5.
                                float volume = float.Parse( xmlNode3.InnerText, CultureInfo.InvariantCulture );

                                mFcEnt.SetVolume( volume );
                            } else if ( string.Compare( xmlNode3.Name, StringTable.LookupString( 130618817 ), true ) == 0 ) {
                                float open = float.Parse( xmlNode3.InnerText, CultureInfo.InvariantCulture );

                                mFcEnt.SetOpen( open );
                            } else if ( string.Compare( xmlNode3.Name, StringTable.LookupString( 130618826 ), true ) == 0 ) {
                                float high = float.Parse( xmlNode3.InnerText, CultureInfo.InvariantCulture );

                                mFcEnt.SetHigh( high );
                            } else if ( string.Compare( xmlNode3.Name, StringTable.LookupString( 130618879 ), true ) == 0 ) {
                                float low = float.Parse( xmlNode3.InnerText, CultureInfo.InvariantCulture );

                                mFcEnt.SetLow( low );
                            } else if ( string.Compare( xmlNode3.Name, StringTable.LookupString( 130618849 ), true ) == 0 ) {
                                float close = float.Parse( xmlNode3.InnerText, CultureInfo.InvariantCulture );

                                mFcEnt.SetClose( close );
                            }
                        }

                        // The record is added only after all its children were processed without
                        // throwing. A record with no recognized children is still added, holding
                        // only its name and symbol.
                        mFcEnts.Add( mFcEnt );

                    } catch ( Exception ex ) {
                        // Logged per record, so one bad element does not stop the remaining
                        // elements from being read.
                        Logger.LogExceptionWithMessage( StringTable.LookupString( 130618773 ), ex );
                    }

                }
            }
        }

        Logger.WriteMessage( LogLevel.Info, StringTable.LookupString( 130618767 ) );

        // Null when the file was missing. Otherwise the list holds the records that parsed fully,
        // possibly none.
        return mFcEnts;
    }

    #endregion Private Methods

}
