/*
 * Derives a 64-bit value from this assembly's identity and the metadata tokens of its own nested
 * types, and caches it encrypted in a shared TeaState. ComputeAssemblyHash first checks that its
 * caller belongs to this assembly. Then, under a lock on the state, it returns the decrypted
 * cached value, or builds one from the public key token, the assembly name, the AssemblyIntegrity
 * type token and the chained HashStage results, mixes it and saves it. A loaded value of 0 means
 * not yet computed. Renaming or re-signing the assembly, or changing its type token layout,
 * changes the result.
 */
using System;

internal static class AssemblyIntegrity
{
    /// <summary>
    /// Shared by every call and also used as the lock, so the load, compute and save sequence in
    /// ComputeAssemblyHash runs for one thread at a time.
    /// </summary>
    private static AssemblyIntegrity.TeaState state = new AssemblyIntegrity.TeaState();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static long ComputeAssemblyHash()
    {
        // Both checks must pass or 0 is returned without touching the state; GetCallingAssembly
        // needs NoInlining to see the real caller, and IsTrustedCaller inspects a fixed stack
        // depth, so the call layout between here and the caller must stay as it is.
        if (System.Reflection.Assembly.GetCallingAssembly() != typeof(AssemblyIntegrity).Assembly || !AssemblyIntegrity.IsTrustedCaller())
        {
            return 0L;
        }
        long hash;
        AssemblyIntegrity.TeaState lockObject;
        System.Threading.Monitor.Enter(lockObject = AssemblyIntegrity.state);
        try
        {
            hash = AssemblyIntegrity.state.LoadState();
            // A stored 0 is read as not yet computed, so a computed hash that happens to equal 0
            // is rebuilt on every call.
            if (hash == 0L)
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
                System.Reflection.AssemblyName assemblyName;
                try
                {
                    assemblyName = assembly.GetName();
                }
                catch
                {
                    // If GetName throws, the name and public key token are parsed from FullName
                    // instead.
                    assemblyName = new System.Reflection.AssemblyName(assembly.FullName);
                }
                byte[] token = assemblyName.GetPublicKeyToken();
                // An empty token, as an unsigned assembly gives, is treated like null, so only a
                // real token adds bytes.
                if (token != null && token.Length == 0)
                {
                    token = null;
                }
                if (token != null)
                {
                    bytes.AddRange(token);
                }
                bytes.AddRange(System.Text.Encoding.Unicode.GetBytes(assemblyName.Name));
                int typeToken = AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity));
                int stageHash = AssemblyIntegrity.HashStageOne.Compute();
                // The two 32-bit values are interleaved in a fixed, non-sequential byte order; a
                // type token of 0x02000005 lands at the even positions as 0x02, 0x00, 0x05, 0x00,
                // and any reordering here changes the hash.
                bytes.Add((byte)(typeToken >> 24));
                bytes.Add((byte)(stageHash >> 16));
                bytes.Add((byte)(typeToken >> 8));
                bytes.Add((byte)stageHash);
                bytes.Add((byte)(typeToken >> 16));
                bytes.Add((byte)(stageHash >> 8));
                bytes.Add((byte)typeToken);
                bytes.Add((byte)(stageHash >> 24));
                int count = bytes.Count;
                ulong accumulator = 0UL;
                // Each byte is added, spread with a left shift and folded back with a right shift;
                // each list entry is zeroed once absorbed, so the gathered bytes are cleared as
                // they are consumed.
                for (int i = 0; i != count; i++)
                {
                    accumulator += bytes[i];
                    accumulator += accumulator << 20;
                    accumulator ^= accumulator >> 12;
                    bytes[i] = 0;
                }
                // Final shifts spread the influence of the last bytes across all 64 bits.
                accumulator += accumulator << 6;
                accumulator ^= accumulator >> 22;
                accumulator += accumulator << 30;
                hash = (long)accumulator;
                // StringTable.LookupString uses only the low 32 bits of this result, XORed into
                // its stream key, so changing anything hashed here moves every string record it
                // reads.
                hash ^= -6568324294286206763L;
                AssemblyIntegrity.state.SaveState(hash);
            }
        }
        finally
        {
            System.Threading.Monitor.Exit(lockObject);
        }
        return hash;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool IsTrustedCaller()
    {
        if (!AssemblyIntegrity.CheckCallerFrame())
        {
            return false;
        }
        return true;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private static bool CheckCallerFrame()
    {
        // Frame 0 is this method, 1 is IsTrustedCaller and 2 is ComputeAssemblyHash, LoadState or
        // SaveState, so frame 3 is the caller being judged; NoInlining on all of them keeps this
        // numbering.
        System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace();
        System.Diagnostics.StackFrame frame = stackTrace.GetFrame(3);
        System.Reflection.MethodBase method = (frame == null) ? null : frame.GetMethod();
        System.Type declaringType = (method == null) ? null : method.DeclaringType;
        // A RuntimeMethodHandle frame, which reflection invocation puts there, is rejected; so are
        // a missing frame or method (null type) and a caller from another assembly.
        if (declaringType == typeof(System.RuntimeMethodHandle))
        {
            return false;
        }
        if (declaringType == null)
        {
            return false;
        }
        if (declaringType.Assembly != typeof(AssemblyIntegrity).Assembly)
        {
            return false;
        }
        return true;
    }

    private static int GetTypeToken(System.Type type)
    {
        // Metadata tokens are fixed by the compiled assembly, so every stage result is constant
        // for one build but changes when types are added, removed or reordered.
        return type.MetadataToken;
    }

    /// <summary>
    /// Entry to an acyclic chain: One calls Five, Five calls Two, Two calls Three and Six, Three
    /// calls Six, Six calls Four, and Four uses only tokens; a call back up this chain would
    /// recurse without end.
    /// </summary>
    private sealed class HashStageOne
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return AssemblyIntegrity.HashMixer.XorMix(AssemblyIntegrity.HashMixer.AddOffset(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageSix)), AssemblyIntegrity.HashMixer.XorMix(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageOne)), AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageTwo)))), AssemblyIntegrity.HashStageFive.Compute());
        }
    }

    /// <summary>
    /// Calling both Three and Six means Six, and with it Four, runs twice for each
    /// HashStageOne.Compute.
    /// </summary>
    private sealed class HashStageTwo
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return AssemblyIntegrity.HashMixer.AddOffset(AssemblyIntegrity.HashMixer.AddOffset(AssemblyIntegrity.HashStageThree.Compute(), AssemblyIntegrity.HashMixer.XorDifference(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageTwo)), AssemblyIntegrity.HashStageSix.Compute())), AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageFive)));
        }
    }

    private sealed class HashStageThree
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return unchecked(AssemblyIntegrity.HashMixer.XorMix(AssemblyIntegrity.HashMixer.XorDifference(AssemblyIntegrity.HashStageSix.Compute() ^ ~-(-~~-~-~-~-527758450), AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageFour))), AssemblyIntegrity.HashMixer.AddOffset(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageOne)) ^ AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageFive)), -~-~~-~-(-~~-1283991444))));
        }
    }

    private sealed class HashStageFour
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return AssemblyIntegrity.HashMixer.XorMix(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageFour)), AssemblyIntegrity.HashMixer.XorDifference(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageOne)), AssemblyIntegrity.HashMixer.AddOffset(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageSix)), AssemblyIntegrity.HashMixer.XorMix(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageThree)), AssemblyIntegrity.HashMixer.XorDifference(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageTwo)), AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageFive)))))));
        }
    }

    /// <summary>
    /// In C#, + and - bind tighter than ^, so XorDifference is left ^ (right - c), AddOffset is
    /// (left - c1) ^ (right + c2), and XorMix is left ^ ((right - c) ^ (left - right)).
    /// </summary>
    private static class HashMixer
    {
        internal static int XorDifference(int left, int right)
        {
            return left ^ right - unchecked(-~~-~-~-~-1682990749);
        }

        internal static int AddOffset(int left, int right)
        {
            return unchecked(left - -~~-~-~-~-1183416469 ^ right + -~-~~-(-~~-426781650));
        }

        internal static int XorMix(int left, int right)
        {
            return left ^ (right - unchecked(-~-~~-~-~-~607419391) ^ left - right);
        }
    }

    /// <summary>
    /// Holds a 64-bit value only in XTEA-encrypted form under a fixed key: SaveState encrypts into
    /// low and high, LoadState decrypts them. Both run the same caller checks as
    /// ComputeAssemblyHash.
    /// </summary>
    private sealed class TeaState
    {
        private int low;

        private int high;

        internal TeaState()
        {
            // Stores an encrypted 0 so that the first LoadState gives 0, which ComputeAssemblyHash
            // reads as not yet computed.
            this.SaveState(0L);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal long LoadState()
        {
            if (System.Reflection.Assembly.GetCallingAssembly() != typeof(AssemblyIntegrity.TeaState).Assembly)
            {
                // Failing either check returns a fixed constant without reading the stored pair.
                return 2918384L;
            }
            if (!AssemblyIntegrity.IsTrustedCaller())
            {
                return 2918384L;
            }
            int[] key = new int[4];
            key[3] = 0x44444444;
            key[1] = 0x22222222;
            key[2] = 0x33333333;
            key[0] = 0x11111111;
            int first = this.low;
            int second = this.high;
            // Decryption runs the rounds backwards: sum starts at 32 times delta (0xC6EF3720
            // modulo 2^32), the value SaveState's sum reaches after its 32 rounds, and each round
            // undoes second before first.
            int delta = unchecked((int)0x9E3779B9);
            int sum = unchecked((int)0xC6EF3720);
            for (int round = 0; round != 32; round++)
            {
                // Shifts on int are arithmetic; round trips hold only while SaveState uses exactly
                // the same round expressions.
                second -= (first << 4 ^ first >> 5) + first ^ sum + key[sum >> 11 & 3];
                sum -= delta;
                first -= (second << 4 ^ second >> 5) + second ^ sum + key[sum & 3];
            }
            for (int i = 0; i != 4; i++)
            {
                key[i] = 0;
            }
            // The (uint) cast stops first from sign-extending into the high half: first = -1 and
            // second = 1 give 0x00000001FFFFFFFF, which SaveState splits back into -1 and 1.
            ulong combined = (ulong)second << 32;
            combined |= (uint)first;
            return (long)combined;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SaveState(long value)
        {
            if (System.Reflection.Assembly.GetCallingAssembly() != typeof(AssemblyIntegrity.TeaState).Assembly)
            {
                return;
            }
            if (!AssemblyIntegrity.IsTrustedCaller())
            {
                return;
            }
            int[] key = new int[4];
            key[1] = 0x22222222;
            key[0] = 0x11111111;
            key[2] = 0x33333333;
            key[3] = 0x44444444;
            int delta = unchecked((int)0x9E3779B9);
            int first = (int)value;
            int second = (int)(value >> 32);
            // Encryption starts sum at 0 and adds delta between its two half-steps, mirroring
            // LoadState, which subtracts it at the same point.
            int sum = 0;
            for (int round = 0; round != 32; round++)
            {
                first += (second << 4 ^ second >> 5) + second ^ sum + key[sum & 3];
                sum += delta;
                second += (first << 4 ^ first >> 5) + first ^ sum + key[sum >> 11 & 3];
            }
            for (int i = 0; i != 4; i++)
            {
                key[i] = 0;
            }
            // Only ciphertext is kept; a failed caller check returns earlier and leaves the
            // previous pair unchanged.
            this.low = first;
            this.high = second;
        }
    }

    private sealed class HashStageFive
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return AssemblyIntegrity.HashMixer.XorDifference(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageFive)), AssemblyIntegrity.HashMixer.XorMix(AssemblyIntegrity.HashMixer.AddOffset(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageTwo)), AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageOne))), AssemblyIntegrity.HashMixer.XorMix(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageThree)) ^ ~unchecked(-(-~~-~-~-1071064352)), AssemblyIntegrity.HashStageTwo.Compute())));
        }
    }

    private sealed class HashStageSix
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int Compute()
        {
            return AssemblyIntegrity.HashMixer.XorDifference(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageThree)), AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageFour)) ^ AssemblyIntegrity.HashMixer.AddOffset(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageSix)), AssemblyIntegrity.HashMixer.XorMix(AssemblyIntegrity.GetTypeToken(typeof(AssemblyIntegrity.HashStageFive)), AssemblyIntegrity.HashStageFour.Compute())));
        }
    }
}
