/*
 * Runs the server end of a single-instance Windows named pipe in message mode and exchanges frames
 * made of a 4-byte length prefix followed by that many bytes. The constructor stores the settings,
 * builds one unmanaged overlapped block tied to a manual-reset event, and creates the pipe. After
 * that a caller waits for a client, reads and writes frames, disconnects, and finally disposes.
 * The synchronous methods block inside the native call and throw StoreException on failure, while
 * the timeout variants issue overlapped calls, poll the shared event in 10-second slices and
 * return error codes; the Begin methods run those variants on the thread pool and report through
 * the constructor's callbacks. All operations share the state field, the one event and the one
 * overlapped block, and reads and writes check for Connected and switch the state under lock(this)
 * before they start.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;
using MyFeed;
using MyNamedPipe = MyFeed.MyNamedPipe;

/// <summary>
/// Servidor de pipe nomeado do tipo mensagem (leitura/escrita síncrona ou assíncrona)
/// </summary>
internal sealed class NamedPipeServer : IDisposable
{
    /// <summary>
    /// In milliseconds, 864000000 is 240 hours (ten days); the Default wrappers and the Begin
    /// methods without a timeout use this value, and the loops consume it in PollInterval steps.
    /// </summary>
    private const int DefaultTimeout = 864000000;
    /// <summary>
    /// Each wait on overlappedEvent lasts at most this many milliseconds; the loops subtract it
    /// only after a wait that was not signalled, so a 25000 ms timeout goes 25000, 15000, 5000,
    /// -5000 and ends after the third empty wait, roughly 30 s.
    /// </summary>
    private const int PollInterval = 10000;
    /// <summary>
    /// Win32 ERROR_MORE_DATA: in message read mode a read shorter than the waiting message reports
    /// this and leaves the rest for the next read, which is how the 4-byte header is split from the
    /// body.
    /// </summary>
    private const uint ErrorMoreData = 234u;
    /// <summary>
    /// Win32 ERROR_PIPE_CONNECTED: a client connected between pipe creation and ConnectNamedPipe;
    /// both connect paths count it as success.
    /// </summary>
    private const uint ErrorPipeConnected = 535u;
    /// <summary>
    /// Win32 ERROR_IO_PENDING: the overlapped call has started and its completion will be reported
    /// through the event in the overlapped block.
    /// </summary>
    private const uint ErrorIoPending = 997u;
    /// <summary>
    /// These four flags are combined in CreatePipe: duplex access, overlapped I/O for Asynchronous
    /// mode, message-type writes and message read mode.
    /// </summary>
    private const uint PipeAccessDuplex = 0x00000003u;
    private const uint FileFlagOverlapped = 0x40000000u;
    private const uint PipeTypeMessage = 0x00000004u;
    private const uint PipeReadModeMessage = 0x00000002u;

    private ReceiveCallback receiveCallback;
    private SendCallback sendCallback;
    private ConnectCallback connectCallback;
    private string pipeName;
    private SafeFileHandle pipeHandle;
    /// <summary>
    /// Every write happens under lock(this), directly or through SetState; operations check it
    /// before starting, and the polling loops re-read it to notice Shutdown or Dispose from another
    /// thread.
    /// </summary>
    private ConnectionPhase state;
    /// <summary>
    /// Last Win32 or custom code of the current timed read or write; ReadMessageWithTimeout reports
    /// it through CompleteRead and WriteMessageWithTimeout copies it to errorCode, so both clear it
    /// to 0 first.
    /// </summary>
    private uint lastError;
    private CallMode mode;
    /// <summary>
    /// Manual-reset event created signalled; each overlapped call resets it first, completion sets
    /// it, and Shutdown and Disconnect also set it to wake a poller early. Every
    /// WaitHandleAsyncResult from the Begin methods wraps this same event.
    /// </summary>
    private ManualResetEvent overlappedEvent;
    /// <summary>
    /// Managed template only: it is copied once into overlappedPtr in the constructor, so later
    /// changes to this field do not reach the block the native calls use.
    /// </summary>
    private NativeBufferInfo overlapped;
    /// <summary>
    /// Upper bound for the length prefix accepted by both read methods.
    /// </summary>
    private uint inBufferSize;

    /// <summary>
    /// Código retornado quando a operação é interrompida pelo encerramento da pipe
    /// </summary>
    public uint ShutdownErrorCode = 20001u;

    /// <summary>
    /// Código retornado quando a operação excede o tempo limite
    /// </summary>
    public uint TimeoutErrorCode = 20002u;

    /// <summary>
    /// Unmanaged copy of overlapped passed to every overlapped native call and to
    /// GetOverlappedResult; being shared, it can serve only one pending operation at a time.
    /// </summary>
    private IntPtr overlappedPtr = IntPtr.Zero;

    /// <summary>
    /// Pipe parameters
    /// </summary>
    /// <param name="name">Nome da pipe</param>
    /// <param name="outBufferSize">Tamanho do datagrama de saída</param>
    /// <param name="inBufferSize">Tamanho do datagrama de entrada</param>
    /// <param name="mode">Tipo de sincronização</param>
    /// <param name="receiveCallback">retornar chamada retardada da leitura assíncrona</param>
    /// <param name="sendCallback">retornar chamada retardada da escrita assíncrona</param>
    /// <param name="connectCallback">retornar chamada retardada da conexão assíncrona</param>
    public NamedPipeServer(string name, uint outBufferSize, uint inBufferSize, CallMode mode, ReceiveCallback receiveCallback, SendCallback sendCallback, ConnectCallback connectCallback)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556083), new object[0]);
        // All three callbacks are required whatever the mode, since this check does not look at
        // mode.
        if (string.IsNullOrEmpty(name) || receiveCallback == null || sendCallback == null || connectCallback == null)
        {
            throw new StoreException(StringTable.LookupString(130556067));
        }
        pipeName = name;
        // mode must be stored before CreatePipe below, which picks the open flags from this field
        // and not from a parameter.
        this.mode = mode;
        this.receiveCallback = receiveCallback;
        this.sendCallback = sendCallback;
        this.connectCallback = connectCallback;
        this.inBufferSize = inBufferSize;
        overlappedEvent = new ManualResetEvent(true);
        // The event handle is placed in the block before it is copied out; the polling loops,
        // which wait on overlappedEvent after each overlapped call, depend on the system finding
        // this handle there.
        overlapped.reserved = overlappedEvent.SafeWaitHandle.DangerousGetHandle();
        overlappedPtr = Marshal.AllocHGlobal(Marshal.SizeOf(overlapped));
        Marshal.StructureToPtr(overlapped, overlappedPtr, false);
        // If pipe creation throws, the event and the unmanaged overlapped block have already been
        // allocated.
        CreatePipe(pipeName, outBufferSize, inBufferSize);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556000), new object[0]);
    }

    /// <summary>
    /// Retorna o manipulador da pipe
    /// </summary>
    public SafeFileHandle GetHandle()
    {
        return pipeHandle;
    }

    /// <summary>
    /// Retorna o status da Pipe
    /// </summary>
    public ConnectionPhase GetState()
    {
        return state;
    }

    /// <summary>
    /// Retorna o tipo de sincronização da Pipe
    /// </summary>
    public CallMode GetMode()
    {
        return mode;
    }

    /// <summary>
    /// nome do Pipe
    /// </summary>
    public string GetPipeName()
    {
        return pipeName;
    }

    public override string ToString()
    {
        return StringTable.LookupString(130555920) + pipeName + StringTable.LookupString(130555908) + state.ToString();
    }

    /// <summary>
    /// Goes through the same lock as every other state write, so a poller's locked check never sees
    /// a half-made transition.
    /// </summary>
    private void SetState(ConnectionPhase newState)
    {
        lock (this)
        {
            state = newState;
        }
    }

    /// <summary>
    /// Sinaliza o encerramento das operações pendentes da pipe
    /// </summary>
    public void Shutdown()
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130555957), new object[0]);
        lock (this)
        {
            // ShuttingDown is stored before the event is set, so a loop woken by the event finds
            // the new state at its next locked check.
            state = ConnectionPhase.ShuttingDown;
            overlappedEvent.Set();
            // The one-second sleep happens while holding the lock, so polling loops that try to
            // check the state stay blocked until it ends.
            Thread.Sleep(1000);
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130555940), new object[0]);
    }

    /// <summary>
    /// Cria pipe nomeado do tipo mensagem
    /// </summary>
    /// <param name="name">Nome da Pipe</param>
    /// <param name="outBufferSize">Tamanho do datagrama de Saída</param>
    /// <param name="inBufferSize">Tamanho do datagrama de Entrada</param>
    public void CreatePipe(string name, uint outBufferSize, uint inBufferSize)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556374), new object[0]);
        // The pipe takes the default security descriptor, which gives full access only to the
        // creator owner, LocalSystem and administrators; a null DACL would let every local user in.
        CreatePipe(name, outBufferSize, inBufferSize, true);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556358), new object[0]);
    }

    private void CreatePipe(string name, uint outBufferSize, uint inBufferSize, bool useDefaultSecurity)
    {
        // A prefix from the string table is prepended to the caller's name before it reaches
        // CreateNamedPipe.
        name = StringTable.LookupString(130556406) + name;
        IntPtr securityAttributesPtr = IntPtr.Zero;
        MyNamedPipe.SECURITY_ATTRIBUTES securityAttributes = default(MyNamedPipe.SECURITY_ATTRIBUTES);
        uint openMode;
        uint pipeMode;
        // uint.MaxValue is passed as the pipe's default timeout; maxInstances of 1 lets only one
        // instance of this name exist, so creating a second one with the same name fails while
        // this handle is open.
        uint defaultTimeout = uint.MaxValue;
        uint maxInstances = 1u;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556390), new object[0]);
        // Both modes use message type and message read mode; only Asynchronous adds the overlapped
        // flag, which the timeout methods need for their overlapped calls. Any other mode value
        // throws before the pipe is created.
        switch (mode)
        {
            case CallMode.Synchronous:
                openMode = PipeAccessDuplex;
                pipeMode = PipeTypeMessage | PipeReadModeMessage;
                break;
            case CallMode.Asynchronous:
                openMode = PipeAccessDuplex | FileFlagOverlapped;
                pipeMode = PipeTypeMessage | PipeReadModeMessage;
                break;
            default:
                throw new StoreException(StringTable.LookupString(130556305) + mode.ToString());
        }
        // With useDefaultSecurity true, securityAttributesPtr stays IntPtr.Zero; otherwise the
        // descriptor is copied into unmanaged memory, its pointer is put into the attributes, and
        // the attributes are copied in turn, so both allocations must live until CreateNamedPipe
        // returns.
        if (!useDefaultSecurity)
        {
            MyNamedPipe.SECURITY_DESCRIPTOR securityDescriptor;
            CreateSecurityDescriptor(out securityDescriptor);
            securityAttributes.lpSecurityDescriptor = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MyNamedPipe.SECURITY_DESCRIPTOR)));
            Marshal.StructureToPtr(securityDescriptor, securityAttributes.lpSecurityDescriptor, false);
            securityAttributes.bInheritHandle = false;
            securityAttributes.nLength = Marshal.SizeOf(typeof(MyNamedPipe.SECURITY_ATTRIBUTES));
            securityAttributesPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MyNamedPipe.SECURITY_ATTRIBUTES)));
            Marshal.StructureToPtr(securityAttributes, securityAttributesPtr, false);
        }
        try
        {
            // Up to three attempts run back to back with no delay; the first valid handle sets
            // Created and leaves the loop.
            for (int attempt = 1; attempt <= 3; attempt++)
            {
                pipeHandle = NativePipeApi.CreateNamedPipe(name, openMode, pipeMode, maxInstances, outBufferSize, inBufferSize, defaultTimeout, securityAttributesPtr);
                if (!pipeHandle.IsInvalid)
                {
                    SetState(ConnectionPhase.Created);
                    break;
                }
                // After the third invalid handle the state becomes Error and the StoreException
                // carries GetLastError from the failed call.
                if (attempt >= 3)
                {
                    SetState(ConnectionPhase.Error);
                    throw new StoreException(StringTable.LookupString(130556298) + name + StringTable.LookupString(130556245) + NativePipeApi.GetLastError().ToString(), NativePipeApi.GetLastError());
                }
            }
        }
        finally
        {
            // Both unmanaged allocations are released whether creation succeeded or threw, but
            // only when they were made.
            if (!useDefaultSecurity)
            {
                Marshal.FreeHGlobal(securityAttributes.lpSecurityDescriptor);
                Marshal.FreeHGlobal(securityAttributesPtr);
            }
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556239), new object[0]);
    }

    /// <summary>
    /// Cria o descritor de segurança da pipe
    /// </summary>
    public void CreateSecurityDescriptor(out MyNamedPipe.SECURITY_DESCRIPTOR securityDescriptor)
    {
        // Revision 1 is passed to InitializeSecurityDescriptor; then SetSecurityDescriptorDacl
        // marks the DACL present with a null DACL pointer and not defaulted. Failure of either
        // call throws StoreException with GetLastError.
        if (NativePipeApi.InitializeSecurityDescriptor(out securityDescriptor, 1))
        {
            if (!NativePipeApi.SetSecurityDescriptorDacl(ref securityDescriptor, true, IntPtr.Zero, false))
            {
                throw new StoreException(StringTable.LookupString(130556286) + NativePipeApi.GetLastError().ToString(), NativePipeApi.GetLastError());
            }
        }
        else
        {
            throw new StoreException(StringTable.LookupString(130556286) + NativePipeApi.GetLastError().ToString(), NativePipeApi.GetLastError());
        }
    }

    /// <summary>
    /// Aguarda de forma síncrona a conexão de um cliente
    /// </summary>
    public void WaitForConnection()
    {
        bool connected = false;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556197), new object[0]);
        uint error;
        lock (this)
        {
            // Only a freshly created or disconnected pipe may wait; any other state, Connected
            // included, throws before any native call.
            if (state != ConnectionPhase.Disconnected && state != ConnectionPhase.Created)
            {
                throw new StoreException(StringTable.LookupString(130556627) + state.ToString());
            }
            state = ConnectionPhase.WaitingForClient;
        }
        // Without an overlapped block ConnectNamedPipe blocks until a client arrives; the lock is
        // not held across it, so other threads can take the lock meanwhile.
        connected = NativePipeApi.ConnectNamedPipe(pipeHandle, IntPtr.Zero);
        lock (this)
        {
            // The state is set to Connected first and replaced by Error only if the call failed
            // with a code other than ERROR_PIPE_CONNECTED; the StoreException is then thrown from
            // inside the lock.
            state = ConnectionPhase.Connected;
            error = NativePipeApi.GetLastError();
            if (!connected && error != ErrorPipeConnected)
            {
                lastError = error;
                state = ConnectionPhase.Error;
                throw new StoreException(StringTable.LookupString(130556669) + NativePipeApi.GetLastError().ToString(), NativePipeApi.GetLastError());
            }
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556547), new object[0]);
    }

    /// <summary>
    /// Aguarda a conexão de um cliente com o tempo limite padrão
    /// </summary>
    public uint WaitForConnectionDefault()
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556601), new object[0]);
        uint result = WaitForConnectionWithTimeout(DefaultTimeout);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556584), new object[0]);
        return result;
    }

    /// <summary>
    /// Aguarda a conexão de um cliente em modo assíncrono
    /// </summary>
    /// <param name="timeout">Tempo limite em milissegundos</param>
    /// <returns>0 em caso de sucesso ou o código de erro</returns>
    public uint WaitForConnectionWithTimeout(int timeout)
    {
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130556507), new object[] { ToString() });
        // Reset so that a signal left by an earlier operation or by Shutdown is not mistaken for
        // this connect's completion; unlike WaitForConnection, no state precondition is checked
        // here.
        overlappedEvent.Reset();
        SetState(ConnectionPhase.WaitingForClient);
        // An overlapped ConnectNamedPipe is expected to return false with ERROR_IO_PENDING or
        // ERROR_PIPE_CONNECTED; a true result raises StoreException.
        bool connected = NativePipeApi.ConnectNamedPipe(pipeHandle, overlappedPtr);
        uint result = NativePipeApi.GetLastError();
        if (connected)
        {
            throw new StoreException(StringTable.LookupString(130556543), result);
        }
        // Any other code sets Error and is returned as the result instead of being thrown.
        if (result != ErrorPipeConnected && result != ErrorIoPending)
        {
            SetState(ConnectionPhase.Error);
            return result;
        }
        if (result == ErrorPipeConnected)
        {
            SetState(ConnectionPhase.Connected);
            return 0u;
        }
        while (true)
        {
            lock (this)
            {
                // Checked before and after each wait, so a Shutdown or Dispose during the
                // 10-second wait cancels the pending connect and ends the loop with
                // ShutdownErrorCode.
                if (state == ConnectionPhase.ShuttingDown || state == ConnectionPhase.Closed)
                {
                    NativePipeApi.CancelIo(pipeHandle);
                    result = ShutdownErrorCode;
                    break;
                }
            }
            bool signaled = overlappedEvent.WaitOne(PollInterval, false);
            lock (this)
            {
                if (state == ConnectionPhase.ShuttingDown || state == ConnectionPhase.Closed)
                {
                    NativePipeApi.CancelIo(pipeHandle);
                    result = ShutdownErrorCode;
                    break;
                }
            }
            if (signaled)
            {
                uint transferred;
                // With bWait false this yields 0 when the connect finished and the last error
                // otherwise; since Disconnect and Shutdown also set the event, a signal alone does
                // not mean a client connected.
                result = NativePipeApi.GetOverlappedResult(pipeHandle, overlappedPtr, out transferred, false) ? 0u : NativePipeApi.GetLastError();
                lock (this)
                {
                    // A shutdown seen after the signal still wins over the completion result; a
                    // failure cancels I/O and sets Error, success sets Connected.
                    if (state == ConnectionPhase.ShuttingDown || state == ConnectionPhase.Closed)
                    {
                        result = ShutdownErrorCode;
                    }
                    else if (result != 0u)
                    {
                        NativePipeApi.CancelIo(pipeHandle);
                        state = ConnectionPhase.Error;
                    }
                    else
                    {
                        state = ConnectionPhase.Connected;
                    }
                }
                break;
            }
            // Only reached after an unsignalled wait; once the remaining time goes below zero the
            // state becomes Timeout and TimeoutErrorCode is returned, with the connect still
            // pending.
            timeout -= PollInterval;
            if (timeout < 0)
            {
                SetState(ConnectionPhase.Timeout);
                result = TimeoutErrorCode;
                break;
            }
        }
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130556426), new object[] { result });
        return result;
    }

    /// <summary>
    /// Inicia a espera assíncrona pela conexão de um cliente
    /// </summary>
    public WaitHandleAsyncResult BeginWaitForConnection(object asyncState)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556459), new object[0]);
        WaitHandleAsyncResult asyncResult;
        lock (this)
        {
            // Same precondition as WaitForConnection, checked on the caller's thread so the
            // exception reaches the caller; the state itself is changed later by the worker.
            if (state != ConnectionPhase.Disconnected && state != ConnectionPhase.Created)
            {
                throw new StoreException(StringTable.LookupString(130556627) + state.ToString());
            }
        }
        // The returned result wraps the shared overlappedEvent, which the worker resets and the
        // connect completion sets.
        asyncResult = new WaitHandleAsyncResult(overlappedEvent, asyncState);
        ThreadPool.QueueUserWorkItem(new WaitCallback(WaitForConnectionWorker), asyncState);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556864), new object[0]);
        return asyncResult;
    }

    private void WaitForConnectionWorker(object asyncState)
    {
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130556921), new object[] { ToString() });
        // The worker always uses DefaultTimeout and hands the result, 0 or an error code, to
        // connectCallback together with the caller's asyncState.
        uint result = WaitForConnectionDefault();
        connectCallback.Invoke(result, asyncState);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556831), new object[0]);
    }

    /// <summary>
    /// Desconecta o cliente da pipe
    /// </summary>
    public bool Disconnect()
    {
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130556848), new object[] { ToString() });
        // While another thread sits in WaitingForClient, the event is set and the thread sleeps
        // 100 ms inside the lock; the lock is released between iterations so the connect loop can
        // take it, see the signal and move to another state.
        while (true)
        {
            lock (this)
            {
                if (state != ConnectionPhase.WaitingForClient)
                {
                    break;
                }
                overlappedEvent.Set();
                Thread.Sleep(100);
            }
        }
        lock (this)
        {
            // A second call on an already disconnected pipe returns true without touching the
            // pipe.
            if (state == ConnectionPhase.Disconnected)
            {
                return true;
            }
            state = ConnectionPhase.Disconnected;
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556846), new object[0]);
        // The state is already Disconnected even if DisconnectNamedPipe fails, and that state is
        // what the connect methods accept.
        return NativePipeApi.DisconnectNamedPipe(pipeHandle);
    }

    /// <summary>
    /// Lê de forma síncrona uma mensagem precedida pelo seu tamanho (4 bytes)
    /// </summary>
    public byte[] ReadMessage()
    {
        byte[] header = new byte[4];
        uint bytesRead;
        uint messageLength = 0u;
        byte[] message = null;
        bool result = false;
        uint error = 0u;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556762), new object[0]);
        lock (this)
        {
            if (state != ConnectionPhase.Connected)
            {
                throw new StoreException(StringTable.LookupString(130556786) + state.ToString());
            }
            state = ConnectionPhase.Reading;
        }
        // A blocking 4-byte read; when the frame is longer it fails with ERROR_MORE_DATA and the
        // rest of the message stays for the next ReadFile.
        result = NativePipeApi.ReadFile(pipeHandle, header, 4u, out bytesRead, IntPtr.Zero);
        if (!result)
        {
            error = NativePipeApi.GetLastError();
            if (error != ErrorMoreData)
            {
                lastError = NativePipeApi.GetLastError();
                SetState(ConnectionPhase.Error);
                throw new StoreException(StringTable.LookupString(130556779) + lastError.ToString(), lastError);
            }
        }
        // BitConverter uses the machine's byte order, matching the prefix WriteMessage builds; on
        // a little-endian machine bytes 0A 00 00 00 give 10.
        messageLength = BitConverter.ToUInt32(header, 0);
        // A length beyond the input datagram size is refused before anything is allocated for it.
        if (messageLength > inBufferSize)
        {
            SetState(ConnectionPhase.Error);
            throw new StoreException(StringTable.LookupString(130556779) + messageLength.ToString());
        }
        // The body read asks for exactly messageLength bytes, and ERROR_MORE_DATA is again
        // tolerated, leaving any remainder of the message in the pipe.
        message = new byte[messageLength];
        result = NativePipeApi.ReadFile(pipeHandle, message, messageLength, out bytesRead, IntPtr.Zero);
        if (!result)
        {
            lastError = NativePipeApi.GetLastError();
            if (lastError != ErrorMoreData)
            {
                SetState(ConnectionPhase.Error);
                throw new StoreException(StringTable.LookupString(130556779) + lastError.ToString(), lastError);
            }
        }
        // Returning to Connected lets the next read or write pass its state check.
        SetState(ConnectionPhase.Connected);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130556731), new object[0]);
        return message;
    }

    /// <summary>
    /// Lê uma mensagem com o tempo limite padrão
    /// </summary>
    public byte[] ReadMessageWithStatus(out uint errorCode)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557139), new object[0]);
        byte[] message = ReadMessageWithTimeout(DefaultTimeout, out errorCode);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557132), new object[0]);
        return message;
    }

    /// <summary>
    /// Called before and after each wait; when the state is ShuttingDown it cancels the pending
    /// operation, waits for it with bWait true, stores ShutdownErrorCode and frees buffer, so after
    /// a true result the caller must not use buffer. Closed is not checked here.
    /// </summary>
    private bool AbortIfShuttingDown(IntPtr buffer)
    {
        lock (this)
        {
            if (state == ConnectionPhase.ShuttingDown)
            {
                // Shutdown set the event, so it is reset to wait for the cancelled operation
                // before its buffer is freed.
                overlappedEvent.Reset();
                NativePipeApi.CancelIo(pipeHandle);
                uint transferred;
                NativePipeApi.GetOverlappedResult(pipeHandle, overlappedPtr, out transferred, true);
                lastError = ShutdownErrorCode;
                Marshal.FreeHGlobal(buffer);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Every exit of ReadMessageWithTimeout passes through here, so errorCode is always the
    /// lastError value at the moment the method returns.
    /// </summary>
    private byte[] CompleteRead(byte[] message, out uint errorCode)
    {
        errorCode = lastError;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557139), new object[0]);
        return message;
    }

    /// <summary>
    /// Lê em modo assíncrono uma mensagem precedida pelo seu tamanho (4 bytes)
    /// </summary>
    /// <param name="timeout">Tempo limite em milissegundos</param>
    /// <param name="errorCode">0 em caso de sucesso ou o código de erro</param>
    public byte[] ReadMessageWithTimeout(int timeout, out uint errorCode)
    {
        IntPtr buffer = IntPtr.Zero;
        byte[] message = null;
        uint messageLength = 0u;
        uint bytesRead = 0u;
        // Cleared so a code left by an earlier operation is not reported for this one.
        lastError = 0u;
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130557177), new object[] { ToString() });
        lock (this)
        {
            if (state != ConnectionPhase.Connected)
            {
                throw new StoreException(StringTable.LookupString(130556786) + state.ToString());
            }
            // The event is reset in the same locked step that claims the Reading state, before the
            // first overlapped read.
            overlappedEvent.Reset();
            state = ConnectionPhase.Reading;
        }

        // Tamanho da mensagem
        buffer = Marshal.AllocHGlobal(4);
        // The header read may finish at once (true, bytesRead set) or go pending and be completed
        // through the event in the loop below.
        bool result = NativePipeApi.ReadFile(pipeHandle, buffer, 4u, out bytesRead, overlappedPtr);
        if (result)
        {
            // An immediate completion with fewer than 4 bytes ends the read with Error and a null
            // message.
            if (bytesRead != 4u)
            {
                SetState(ConnectionPhase.Error);
                lastError = NativePipeApi.GetLastError();
                Marshal.FreeHGlobal(buffer);
                return CompleteRead(null, out errorCode);
            }
        }
        else
        {
            lastError = NativePipeApi.GetLastError();
            // Both ERROR_IO_PENDING and ERROR_MORE_DATA continue into the wait loop; any other
            // code frees the buffer and returns null with that code.
            if (lastError != ErrorIoPending && lastError != ErrorMoreData)
            {
                SetState(ConnectionPhase.Error);
                Marshal.FreeHGlobal(buffer);
                return CompleteRead(null, out errorCode);
            }
            lastError = 0u;
            bool headerReceived = false;
            while (!headerReceived)
            {
                if (AbortIfShuttingDown(buffer))
                {
                    return CompleteRead(null, out errorCode);
                }
                bool signaled = overlappedEvent.WaitOne(PollInterval, false);
                if (AbortIfShuttingDown(buffer))
                {
                    return CompleteRead(null, out errorCode);
                }
                if (signaled)
                {
                    // ERROR_MORE_DATA here also means the 4 header bytes arrived and the body is
                    // still waiting, so it is cleared and treated as success.
                    result = NativePipeApi.GetOverlappedResult(pipeHandle, overlappedPtr, out bytesRead, false);
                    if (!result)
                    {
                        lastError = NativePipeApi.GetLastError();
                        if (lastError != ErrorMoreData)
                        {
                            SetState(ConnectionPhase.Error);
                            Marshal.FreeHGlobal(buffer);
                            Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130557084), new object[] { lastError, ToString() });
                            return CompleteRead(null, out errorCode);
                        }
                        lastError = 0u;
                    }
                    // The header must be exactly 4 bytes; otherwise the state becomes Error and
                    // the code comes from GetLastError.
                    if (bytesRead != 4u)
                    {
                        SetState(ConnectionPhase.Error);
                        Marshal.FreeHGlobal(buffer);
                        lastError = NativePipeApi.GetLastError();
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130557088), new object[] { lastError, ToString() });
                        return CompleteRead(null, out errorCode);
                    }
                    headerReceived = true;
                }
                else
                {
                    // Only unsignalled waits consume the timeout; see PollInterval for a worked
                    // count.
                    timeout -= PollInterval;
                    if (timeout < 0)
                    {
                        SetState(ConnectionPhase.Timeout);
                        lastError = TimeoutErrorCode;
                        NativePipeApi.CancelIo(pipeHandle);
                        // After CancelIo, GetOverlappedResult with bWait true blocks until the
                        // cancelled read is finished, so the buffer is not freed while the system
                        // may still write into it; every timeout branch follows this order.
                        NativePipeApi.GetOverlappedResult(pipeHandle, overlappedPtr, out bytesRead, true);
                        Marshal.FreeHGlobal(buffer);
                        return CompleteRead(null, out errorCode);
                    }
                }
            }
        }
        // The header is copied out of unmanaged memory before that buffer is freed and replaced by
        // the body buffer.
        byte[] header = new byte[4];
        Marshal.Copy(buffer, header, 0, 4);
        messageLength = BitConverter.ToUInt32(header, 0);

        // Conteúdo da mensagem
        Marshal.FreeHGlobal(buffer);
        // A length beyond the input datagram size is refused before anything is allocated for it.
        if (messageLength > inBufferSize)
        {
            SetState(ConnectionPhase.Error);
            return CompleteRead(null, out errorCode);
        }
        // The header's completion left the event signalled, so it must be reset before the body
        // read or the first wait would return at once.
        overlappedEvent.Reset();
        // The size comes from the prefix, which the check above has already bounded by
        // inBufferSize.
        buffer = Marshal.AllocHGlobal((int)messageLength);
        result = NativePipeApi.ReadFile(pipeHandle, buffer, messageLength, out bytesRead, overlappedPtr);
        if (result)
        {
            if (bytesRead != messageLength)
            {
                SetState(ConnectionPhase.Error);
                lastError = NativePipeApi.GetLastError();
                Marshal.FreeHGlobal(buffer);
                Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130557044), new object[] { lastError, ToString() });
                return CompleteRead(null, out errorCode);
            }
            message = new byte[messageLength];
            Marshal.Copy(buffer, message, 0, message.Length);
        }
        else
        {
            lastError = NativePipeApi.GetLastError();
            // Unlike the header read, ERROR_MORE_DATA is not accepted here, so a message longer
            // than its prefix plus four bytes ends with Error.
            if (lastError != ErrorIoPending)
            {
                SetState(ConnectionPhase.Error);
                Marshal.FreeHGlobal(buffer);
                return CompleteRead(null, out errorCode);
            }
            lastError = 0u;
            // The loop ends only when message is assigned; every failure returns from inside it.
            while (message == null)
            {
                if (AbortIfShuttingDown(buffer))
                {
                    return CompleteRead(null, out errorCode);
                }
                bool signaled = overlappedEvent.WaitOne(PollInterval, false);
                if (AbortIfShuttingDown(buffer))
                {
                    return CompleteRead(null, out errorCode);
                }
                if (signaled)
                {
                    result = NativePipeApi.GetOverlappedResult(pipeHandle, overlappedPtr, out bytesRead, false);
                    if (!result)
                    {
                        SetState(ConnectionPhase.Error);
                        lastError = NativePipeApi.GetLastError();
                        Marshal.FreeHGlobal(buffer);
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130556945), new object[] { lastError, ToString() });
                        return CompleteRead(null, out errorCode);
                    }
                    // A completion that delivered a different byte count than the prefix announced
                    // is an Error, with the code taken from GetLastError.
                    if (bytesRead != messageLength)
                    {
                        SetState(ConnectionPhase.Error);
                        lastError = NativePipeApi.GetLastError();
                        Marshal.FreeHGlobal(buffer);
                        Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130556967), new object[] { lastError, ToString() });
                        return CompleteRead(null, out errorCode);
                    }
                    message = new byte[messageLength];
                    Marshal.Copy(buffer, message, 0, (int)messageLength);
                }
                else
                {
                    timeout -= PollInterval;
                    if (timeout < 0)
                    {
                        SetState(ConnectionPhase.Timeout);
                        lastError = TimeoutErrorCode;
                        NativePipeApi.CancelIo(pipeHandle);
                        NativePipeApi.GetOverlappedResult(pipeHandle, overlappedPtr, out bytesRead, true);
                        Marshal.FreeHGlobal(buffer);
                        return CompleteRead(null, out errorCode);
                    }
                }
            }
        }
        // Only the success path frees the body buffer here; every other exit has already freed it.
        Marshal.FreeHGlobal(buffer);
        SetState(ConnectionPhase.Connected);
        return CompleteRead(message, out errorCode);
    }

    /// <summary>
    /// Inicia a leitura assíncrona com o tempo limite padrão
    /// </summary>
    public WaitHandleAsyncResult BeginReadMessage(object asyncState)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557390), new object[0]);
        // The Begin variant without a timeout passes DefaultTimeout.
        WaitHandleAsyncResult asyncResult = BeginReadMessageWithTimeout(asyncState, DefaultTimeout);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557414), new object[0]);
        return asyncResult;
    }

    /// <summary>
    /// Inicia a thread de Leitura assíncrona da Pipe
    /// </summary>
    public WaitHandleAsyncResult BeginReadMessageWithTimeout(object asyncState, int timeout)
    {
        object[] parameters;
        WaitHandleAsyncResult asyncResult;
        lock (this)
        {
            if (state != ConnectionPhase.Connected)
            {
                throw new StoreException(StringTable.LookupString(130556786) + state.ToString());
            }
        }
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557342), new object[0]);
        // Packed as asyncState then timeout; ReadMessageWorker unpacks them by those indexes.
        parameters = new object[] { asyncState, timeout };
        // Wraps the shared overlappedEvent, which the worker's read resets and completes.
        asyncResult = new WaitHandleAsyncResult(overlappedEvent, asyncState);
        ThreadPool.QueueUserWorkItem(new WaitCallback(ReadMessageWorker), parameters);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557361), new object[0]);
        return asyncResult;
    }

    private void ReadMessageWorker(object args)
    {
        // The timeout is unboxed from object, so the slot must hold an int.
        object[] parameters = args as object[];
        object asyncState = parameters[0];
        int timeout = (int)parameters[1];
        uint errorCode = 0u;
        byte[] message = null;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557352), new object[0]);
        // On success the callback gets 0 and the message; on failure, shutdown or timeout it gets
        // the code and null.
        message = ReadMessageWithTimeout(timeout, out errorCode);
        receiveCallback.Invoke(errorCode, message, asyncState);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557260), new object[0]);
    }

    /// <summary>
    /// Escreve de forma síncrona uma mensagem precedida pelo seu tamanho (4 bytes)
    /// </summary>
    public void WriteMessage(byte[] message)
    {
        uint bytesWritten;
        uint length;
        byte[] frame = null;
        byte[] header = null;
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557280), new object[0]);
        // A null or empty message returns at once, before the state check, and nothing is written.
        if (message == null || message.Length == 0)
        {
            return;
        }
        lock (this)
        {
            if (state != ConnectionPhase.Connected)
            {
                throw new StoreException(StringTable.LookupString(130556786) + state.ToString());
            }
            state = ConnectionPhase.Writing;
        }
        // For a 3-byte message the frame is 7 bytes: the 4-byte length (03 00 00 00 on
        // little-endian) followed by the message.
        frame = new byte[message.Length + 4];
        header = BitConverter.GetBytes((uint)message.Length);
        header.CopyTo(frame, 0);
        message.CopyTo(frame, 4);
        length = (uint)frame.Length;
        // The whole frame goes out in a single WriteFile, so the client receives one pipe message
        // that the read methods split through ERROR_MORE_DATA.
        if (!NativePipeApi.WriteFile(pipeHandle, frame, length, out bytesWritten, IntPtr.Zero))
        {
            lastError = NativePipeApi.GetLastError();
            SetState(ConnectionPhase.Error);
            throw new StoreException(StringTable.LookupString(130557211) + lastError.ToString(), lastError);
        }
        // The state is Flushing while FlushFileBuffers waits for the client to read the data; it
        // returns to Connected whatever the flush returns.
        SetState(ConnectionPhase.Flushing);
        NativePipeApi.FlushFileBuffers(pipeHandle);
        SetState(ConnectionPhase.Connected);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557225), new object[0]);
    }

    /// <summary>
    /// Inicia a escrita assíncrona com o tempo limite padrão
    /// </summary>
    public WaitHandleAsyncResult BeginWriteMessage(byte[] message, object asyncState)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557632), new object[0]);
        // Uses DefaultTimeout, like the other wrappers.
        return BeginWriteMessageWithTimeout(message, asyncState, DefaultTimeout);
    }

    /// <summary>
    /// Escreve em modo assíncrono uma mensagem precedida pelo seu tamanho (4 bytes)
    /// </summary>
    /// <param name="message">Mensagem</param>
    /// <param name="timeout">Tempo limite em milissegundos</param>
    /// <param name="errorCode">0 em caso de sucesso ou o código de erro</param>
    /// <returns>Quantidade de bytes da mensagem escritos</returns>
    public uint WriteMessageWithTimeout(byte[] message, int timeout, out uint errorCode)
    {
        IntPtr buffer = IntPtr.Zero;
        byte[] frame = null;
        byte[] header = null;
        uint length = 0u;
        uint bytesWritten = 0u;
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130557691), new object[] { this });
        lock (this)
        {
            if (state != ConnectionPhase.Connected)
            {
                throw new StoreException(StringTable.LookupString(130556786) + state.ToString());
            }
            state = ConnectionPhase.Writing;
        }
        lastError = 0u;
        overlappedEvent.Reset();
        // An empty message still produces a 4-byte frame here, and the returned count excludes the
        // prefix.
        frame = new byte[message.Length + 4];
        header = BitConverter.GetBytes((uint)message.Length);
        header.CopyTo(frame, 0);
        message.CopyTo(frame, 4);
        length = (uint)frame.Length;
        // The frame is copied to unmanaged memory because the overlapped write may still be
        // running after WriteFile returns, and a managed array can be moved by the garbage
        // collector.
        buffer = Marshal.AllocHGlobal((int)length);
        Marshal.Copy(frame, 0, buffer, frame.Length);
        // An immediate success is not returned directly; the loop below confirms the byte count
        // through the event and GetOverlappedResult.
        bool result = NativePipeApi.WriteFile(pipeHandle, buffer, length, out bytesWritten, overlappedPtr);
        if (!result)
        {
            lastError = NativePipeApi.GetLastError();
            if (lastError != ErrorIoPending)
            {
                SetState(ConnectionPhase.Error);
                Marshal.FreeHGlobal(buffer);
                errorCode = lastError;
                return 0u;
            }
            lastError = 0u;
        }
        while (true)
        {
            if (AbortIfShuttingDown(buffer))
            {
                length = 0u;
                break;
            }
            bool signaled = overlappedEvent.WaitOne(PollInterval, false);
            if (AbortIfShuttingDown(buffer))
            {
                length = 0u;
                break;
            }
            if (signaled)
            {
                result = NativePipeApi.GetOverlappedResult(pipeHandle, overlappedPtr, out bytesWritten, false);
                if (!result)
                {
                    SetState(ConnectionPhase.Error);
                    lastError = NativePipeApi.GetLastError();
                    Marshal.FreeHGlobal(buffer);
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130557584) + lastError.ToString() + ToString(), new object[0]);
                    length = 0u;
                    break;
                }
                // The count must cover the whole frame including the prefix.
                if (bytesWritten != length)
                {
                    SetState(ConnectionPhase.Error);
                    Marshal.FreeHGlobal(buffer);
                    lastError = NativePipeApi.GetLastError();
                    Logger.WriteMessage(LogLevel.Error, StringTable.LookupString(130557605) + lastError.ToString() + ToString(), new object[0]);
                    length = 0u;
                    break;
                }
                Marshal.FreeHGlobal(buffer);
                SetState(ConnectionPhase.Connected);
                // Subtracting 4 reports message bytes only: a 10-byte message makes a 14-byte
                // frame and returns 10; every failure path returns 0.
                length -= 4u;
                break;
            }
            // As in the read loops, only unsignalled waits consume the timeout.
            timeout -= PollInterval;
            if (timeout < 0)
            {
                SetState(ConnectionPhase.Timeout);
                lastError = TimeoutErrorCode;
                NativePipeApi.CancelIo(pipeHandle);
                NativePipeApi.GetOverlappedResult(pipeHandle, overlappedPtr, out bytesWritten, true);
                Marshal.FreeHGlobal(buffer);
                length = 0u;
                break;
            }
        }
        // The code is 0 on success, the Win32 error, ShutdownErrorCode or TimeoutErrorCode.
        errorCode = lastError;
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130557554), new object[] { errorCode });
        return length;
    }

    /// <summary>
    /// Inicia a thread de Escrita assíncrona da Pipe
    /// </summary>
    public WaitHandleAsyncResult BeginWriteMessageWithTimeout(byte[] message, object asyncState, int timeout)
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557632), new object[0]);
        object[] parameters;
        WaitHandleAsyncResult asyncResult;
        lock (this)
        {
            if (state != ConnectionPhase.Connected)
            {
                throw new StoreException(StringTable.LookupString(130557460) + state.ToString());
            }
        }
        // Packed as message, asyncState, timeout; WriteMessageWorker unpacks them by those
        // indexes.
        parameters = new object[] { message, asyncState, timeout };
        asyncResult = new WaitHandleAsyncResult(overlappedEvent, asyncState);
        ThreadPool.QueueUserWorkItem(new WaitCallback(WriteMessageWorker), parameters);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557452), new object[0]);
        return asyncResult;
    }

    private void WriteMessageWorker(object args)
    {
        object[] parameters = args as object[];
        byte[] message = null;
        object asyncState = null;
        int timeout = 0;
        uint written = 0u;
        uint errorCode = 0u;
        Logger.WriteMessage(LogLevel.Debug, StringTable.LookupString(130557479), new object[] { this });
        message = parameters[0] as byte[];
        asyncState = parameters[1];
        timeout = (int)parameters[2];
        // The count returned by WriteMessageWithTimeout is cast to int for SendCallback.
        written = WriteMessageWithTimeout(message, timeout, out errorCode);
        sendCallback.Invoke(errorCode, (int)written, asyncState);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557895), new object[0]);
    }

    /// <summary>
    /// Dispose da classe
    /// </summary>
    public void Dispose()
    {
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557946), new object[0]);
        // Shutdown runs first so polling loops on other threads stop before the handle is closed.
        Shutdown();
        NativePipeApi.CloseHandle(pipeHandle);
        // Closed is also treated as a shutdown by the connect loop.
        SetState(ConnectionPhase.Closed);
        Logger.WriteMessage(LogLevel.Info, StringTable.LookupString(130557895), new object[0]);
    }

    /// <summary>
    /// Receives 0 or an error code from the background connect, plus the caller's asyncState.
    /// </summary>
    public delegate void ConnectCallback(uint errorCode, object asyncState);

    /// <summary>
    /// Receives 0 and the message on success, or an error code and null.
    /// </summary>
    public delegate void ReceiveCallback(uint errorCode, byte[] message, object asyncState);

    /// <summary>
    /// Receives the message bytes written without the 4-byte prefix, or 0 on failure, with the
    /// error code.
    /// </summary>
    public delegate void SendCallback(uint errorCode, int bytesWritten, object asyncState);
}
