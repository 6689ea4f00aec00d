/*
 * Gathers the native bindings and small helpers behind an audio test tool. It declares P/Invoke
 * entries for string and buffer objects, critical sections, COM variants, the Speex codec and
 * preprocessor, and the waveIn, waveOut and thread APIs, and adds wrappers that read and write
 * native structure fields by fixed 32-bit word offsets. A Speex processor block is zeroed by
 * InitializeSpeexState, sized by EnsureBufferCapacity and torn down by DisposeSpeexState, which
 * releases only the codec handles that are non-zero. Session sample counters, queue byte counts
 * and capture forwarding go through critical sections embedded in the native objects. The rest
 * read and write a 44-byte WAV header, turn 16-bit samples into a smoothed zero point and a
 * clamped decibel figure, and manage module start-up, unload callbacks, at-exit lists and a lock
 * object reached through ams().
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Runtime.CompilerServices;

internal unsafe partial class Module1
{
	/// <summary>
	/// Control code that ResetSpeexEncoders passes to both speex_encoder_ctl and speex_decoder_ctl,
	/// each time with a null argument.
	/// </summary>
	private const int SpeexResetState = 26;

	/// <summary>
	/// ThisCall imports take the native object as their first pointer argument, so every caller
	/// must hand in storage already laid out for that type. The ConstructBuffer overloads differ
	/// only in what seeds the new buffer: nothing, another buffer, a wide string, or a narrow
	/// string with a string manager.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern NativeStructOps.NativeBuffer* ConstructBuffer(NativeStructOps.NativeBuffer* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern NativeStructOps.NativeBuffer* ConstructBuffer(NativeStructOps.NativeBuffer* p0, NativeStructOps.NativeBuffer* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern NativeStructOps.NativeBuffer* ConstructBuffer(NativeStructOps.NativeBuffer* p0, char* p1);

	/// <summary>
	/// Pairs with one of the ConstructBuffer overloads on the same storage; CopyArchive constructs
	/// such a buffer at offset 20 of another object.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void DestroyBuffer(NativeStructOps.NativeBuffer* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern NativeStructOps.NativeBuffer* AssignBuffer(NativeStructOps.NativeBuffer* p0, char* p1);

	/// <summary>
	/// The second argument is a string manager, such as the one GetDefaultStringManager returns
	/// from AfxGetStringManager.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern k.e* ConstructStringHeader(k.e* p0, NativeValueOps.g* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void DestroyStringHeader(k.e* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void* @new(uint p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern NativeRefOps.h* ConstructRefText(NativeRefOps.h* p0, char* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void DestroyRefText(NativeRefOps.h* p0);

	/// <summary>
	/// The critical-section imports work on sections embedded inside native objects: offset 20 of a
	/// session and offset 8 of a lock object. Callers pass addresses computed from those offsets,
	/// never separate allocations.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void DeleteCriticalSection(m.E* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern a.D* ConstructEvent(a.D* p0, int p1, char* p2, I.c* p3);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void DestroyEvent(a.D* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void EnterCriticalSection(m.E* p0);

	/// <summary>
	/// delete frees single objects and DeleteArray frees blocks from NewArray; EnsureBufferCapacity
	/// and DisposeSpeexState use the array pair, while the DeleteX helpers below call delete only
	/// when bit 0 of their flag is set.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void delete(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void DeleteArray(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void LeaveCriticalSection(m.E* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void InitializeCriticalSection(m.E* p0);

	/// <summary>
	/// CopyBstr passes the source's byte count from SysStringByteLen, so the new BSTR holds exactly
	/// that many bytes.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);

	/// <summary>
	/// Returns an HRESULT; CopyVariantChecked treats any negative value as failure.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int VariantCopy(H.D* p0, H.D* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern NativeValueOps.g* AfxGetStringManager();

	/// <summary>
	/// FixedAddressValueType keeps each of these statics at one address, so native code may hold
	/// pointers to them. HandleDomainUnload sets exitHandled through Interlocked.Exchange, so its
	/// unload work runs at most once.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int exitHandled;

	/// <summary>
	/// initStage1 to initStage4 are written only by the matching ResetInitStageN methods, which
	/// restore their defaults.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static a.H.A initStage1;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static bool defaultDomainFlag;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static a.H.A initStage2;

	/// <summary>
	/// While this is zero, HandleDomainUnload does nothing.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int appDomainAttached;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static a.H.A initStage3;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static a.H.A initStage4;

	/// <summary>
	/// Capacity of the per-domain at-exit list: _initatexit_app_domain sets it to 32, matching its
	/// 128-byte block of 4-byte function pointers.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// Begin and end of the per-domain at-exit list. After _initatexit_app_domain both hold the
	/// same encoded block pointer, so the list starts empty.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Allocates the sample buffer in EnsureBufferCapacity. Because its size is a 32-bit uint, that
	/// method saturates the doubled count instead of letting it wrap.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void* NewArray(uint p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern M.D* ConstructList(M.D* p0, M.D* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern M.D* ConstructList(M.D* p0, sbyte** p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern M.D* ConstructList(M.D* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void DestroyList(M.D* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void* memcpy(void* p0, void* p1, uint p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern sbyte* GetTextData(d.A* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int GetTextLength(d.A* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	public static extern bool IsTextEmpty(d.A* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint SysStringByteLen(char* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void AfxThrowOleException(int p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void AfxThrowMemoryException();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern m.c* ConstructString(m.c* p0, sbyte* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void DestroyString(m.c* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int CompareRange(m.c* p0, int p1, int p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int CompareText(m.c* p0, sbyte* p1, int p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern m.c* ExtractRange(m.c* p0, m.c* p1, int p2, int p3);

	/// <summary>
	/// The speex_ entry points carry no DllImport attribute and are bound through the unmanaged,
	/// signature-preserving implementation flags alone. DisposeSpeexState and ResetSpeexEncoders
	/// treat words 5 and 6 of a NativeProcessor as the encoder and decoder handles these return.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* speex_encoder_init(H.f* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int __CxxQueryExceptionSize();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxDetectRethrow(void* p0);

	/// <summary>
	/// ResetSpeexEncoders calls this with SpeexResetState and a null argument and discards the int
	/// result.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int speex_encoder_ctl(void* p0, int p1, void* p2);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void speex_encoder_destroy(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

	/// <summary>
	/// Releases the preprocessor held in word 4 of a NativeProcessor; DisposeSpeexState zeroes that
	/// word right after.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void speex_preprocess_state_destroy(e.SpeexPreprocessState* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int speex_preprocess(e.SpeexPreprocessState* p0, short* p1, int* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* memset(void* p0, int p1, uint p2);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* speex_decoder_init(H.f* p0);

	/// <summary>
	/// Loads encoded bytes into a SpeexBits block for the decode calls to consume. The processor
	/// pairs the bits block at offset 28 with the encoder and the one at offset 64 with the
	/// decoder.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void speex_bits_read_from(m.SpeexBits* p0, sbyte* p1, int p2);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int speex_decode_int(void* p0, m.SpeexBits* p1, short* p2);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void speex_decoder_destroy(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int speex_decode(void* p0, m.SpeexBits* p1, float* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint strlen(sbyte* p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int speex_encode_int(void* p0, short* p1, m.SpeexBits* p2);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void speex_bits_reset(m.SpeexBits* p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void speex_bits_destroy(m.SpeexBits* p0);

	/// <summary>
	/// InitializeSpeexState only zeroes the two 36-byte SpeexBits blocks and does not call this.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void speex_bits_init(m.SpeexBits* p0);

	/// <summary>
	/// Copies at most p2 bytes of the encoded frame into p1 and returns the count written;
	/// speex_bits_nbytes reports how many bytes are pending.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int speex_bits_write(m.SpeexBits* p0, sbyte* p1, int p2);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int speex_decoder_ctl(void* p0, int p1, void* p2);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int speex_bits_nbytes(m.SpeexBits* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern char* GetStringChars(k.e* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern NativeStructOps.NativeBuffer* AppendChars(NativeStructOps.NativeBuffer* p0, char* p1);

	/// <summary>
	/// A non-zero result means equal, which is how AreStringsEqual reads it.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int EqualsChars(NativeStructOps.NativeBuffer* p0, char* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int CompareChars(NativeStructOps.NativeBuffer* p0, char* p1, int p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern c.j* ConstructText(c.j* p0, c.j* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void DestroyText(c.j* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern sbyte* GetTextPointer(c.j* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern NativeStructOps.NativeBuffer* ConstructBuffer(NativeStructOps.NativeBuffer* p0, sbyte* p1, NativeValueOps.g* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern NativeValueOps.g* GetBufferManager(NativeStructOps.NativeBuffer* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern c.j* ConstructText(c.j* p0, sbyte* p1);

	/// <summary>
	/// ResumeWorker passes the thread handle kept in word 11 of its object.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint ResumeThread(void* p0);

	/// <summary>
	/// The waveOut and waveIn imports return their result code as a uint, and those taking a header
	/// also take its size as the last argument.
	/// </summary>
	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveOutClose(A.WaveOutHandle* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveOutGetDevCapsW(uint p0, J.g* p1, uint p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int CloseHandle(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInClose(G.WaveInHandle* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void _CxxThrowException(void* p0, f.H* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveOutWrite(A.WaveOutHandle* p0, M.WaveHeader* p1, uint p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* CreateEventW(I.c* p0, int p1, int p2, char* p3);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInGetDevCapsW(uint p0, e.G* p1, uint p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveOutReset(A.WaveOutHandle* p0);

	/// <summary>
	/// Returns o unchanged and ignores p, so nothing is copied from p.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe J.a* PassContainer(J.a* o, J.a* p)
	{
		return o;
	}

	/// <summary>
	/// Chooses the exception by code. Exactly -2147024882 raises a memory exception through
	/// AfxThrowMemoryException, and any other value goes to AfxThrowOleException, success codes
	/// included. Callers therefore test the result first, as CopyVariantChecked does with hr &lt;
	/// 0.
	/// </summary>
	internal static void ThrowIfFailed(int hr)
	{
		if (hr == -2147024882)
			AfxThrowMemoryException();
		else
			AfxThrowOleException(hr);
	}

	/// <summary>
	/// Passes the first 32-bit word of lp to aaa as the new value for o, then returns o for
	/// chaining.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe A.K* AssignHandle(A.K* o, A.K* lp)
	{
		aaa((g.G*)o, *(int*)lp);
		return o;
	}

	/// <summary>
	/// Reads the pointer stored in lp's first word and attaches it to o through AttachReference,
	/// which hands it to aaf.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe B.B* AssignReference(B.B* o, B.B* lp)
	{
		AttachReference((k.c*)o, (D.M*)*(int*)lp);
		return o;
	}

	internal static unsafe void ReleaseReference(k.c* o)
	{
		aad((m.L*)o);
	}

	/// <summary>
	/// Stores a fresh copy of src's BSTR in o's first word without releasing what o held before. If
	/// src held a string but the copy came back null, allocation failed and ThrowIfFailed raises
	/// the memory exception. A null src just leaves o null.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe i.b* AssignBstr(i.b* o, i.b* src)
	{
		((int*)o)[0] = (int)CopyBstr(src);
		if (!IsBstrNull(src) && IsBstrNull(o))
			ThrowIfFailed(-2147024882);
		i.b* __retval = o;
		return __retval;
	}

	/// <summary>
	/// Returns null for a null source. Otherwise it allocates a new BSTR of the same byte length,
	/// so a 6-byte source yields a new 6-byte BSTR that the caller owns.
	/// </summary>
	internal static unsafe char* CopyBstr(i.b* o)
	{
		char* __retval;
		if (IsBstrNull(o))
			__retval = null;
		else if (((int*)(o))[0] != 0)
			__retval = SysAllocStringByteLen((sbyte*)((int*)(o))[0], SysStringByteLen((char*)((int*)(o))[0]));
		else
			__retval = SysAllocStringByteLen(null, 0u);
		return __retval;
	}

	/// <summary>
	/// True only when the first 32-bit word, the BSTR pointer, is zero. An allocated BSTR of length
	/// zero counts as non-null.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsBstrNull(i.b* o)
	{
		int q;
		if (((int*)(o))[0] == 0)
			q = 1;
		else
			q = 0;
		bool __retval = q != 0;
		return __retval;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInOpen(G.WaveInHandle** p0, uint p1, A.WaveFormat* p2, uint p3, uint p4, uint p5);

	/// <summary>
	/// Raw GCHandle value that GetManagedValue reads; SetManagedValue and EnsureManagedValue clear
	/// it before calling amr.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static unsafe void* managedValueHandle;

	/// <summary>
	/// Counts EnsureManagedValue calls not yet matched by DecrementInitLock or ReleaseInitLock;
	/// when the count drops to zero, amt runs.
	/// </summary>
	[System.Runtime.CompilerServices.FixedAddressValueType]
	internal static int initLockCount;

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void _invalid_parameter_noinfo();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInAddBuffer(G.WaveInHandle* p0, M.WaveHeader* p1, uint p2);

	/// <summary>
	/// Sets the destination's 16-bit type field to zero first, so VariantCopy sees an empty variant
	/// rather than leftover bytes, then copies with error checking.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe d.H* CopyVariant(d.H* o, d.H* varSrc)
	{
		((short*)o)[0] = 0;
		CopyVariantChecked(o, (H.D*)varSrc);
		return o;
	}

	internal static unsafe int CopyVariantRaw(d.H* o, H.D* pSrc)
	{
		int __retval = VariantCopy((H.D*)o, pSrc);
		return __retval;
	}

	/// <summary>
	/// On a negative result the destination is rewritten with type tag 10 and the failing code in
	/// its third 32-bit word, so it records the failure before ThrowIfFailed raises. Non-negative
	/// results return quietly.
	/// </summary>
	internal static unsafe void CopyVariantChecked(d.H* o, H.D* pSrc)
	{
		int hr = CopyVariantRaw(o, pSrc);
		if (hr < 0)
		{
			((short*)o)[0] = 10;
			((int*)o)[2] = hr;
			ThrowIfFailed(hr);
		}
	}

	/// <summary>
	/// Copies exactly 8 bytes from span into o.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe D.h* CopySpan(D.h* o, D.h* span)
	{
		*(long*)o = *(long*)span;
		return o;
	}

	/// <summary>
	/// Reports 0 without doing any work.
	/// </summary>
	internal static int _AfxInitManaged()
	{
		int __retval = 0;
		return __retval;
	}

	internal static unsafe void AttachArchive(NativeRefOps.F* o, F.E* ar)
	{
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInReset(G.WaveInHandle* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void Sleep(uint p0);

	internal static unsafe void DeleteObject(void* p)
	{
		delete(p);
	}

	internal static unsafe void DetachArchive(NativeRefOps.F* o)
	{
	}

	internal static unsafe void AttachContext(NativeRefOps.F* o, e.b* dc)
	{
	}

	/// <summary>
	/// Only default-constructs a buffer at offset 20 of o; nothing is read from arSrc.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe F.E* CopyArchive(F.E* o, F.E* arSrc)
	{
		ConstructBuffer((NativeStructOps.NativeBuffer*)((nint)(o) + 20));
		return o;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe e.b* CopyContext(e.b* o, e.b* dcSrc)
	{
		return o;
	}

	/// <summary>
	/// Forwards to CopyHolder, which copies the held word and then calls aah on the destination.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe a.K* CopyPointerHolder(a.K* o, a.K* cp)
	{
		CopyHolder((H.F*)o, (H.F*)cp);
		return o;
	}

	/// <summary>
	/// Reports 1 whatever the arguments are.
	/// </summary>
	internal static unsafe int QueryRef(NativeRefOps.h* o, int p, int* q)
	{
		int r = 1;
		return r;
	}

	/// <summary>
	/// Returns whatever yt reports for o.
	/// </summary>
	internal static unsafe int LockWithTimeout(A.j* o, uint dwTimeout)
	{
		int __retval = yt(o);
		return __retval;
	}

	/// <summary>
	/// Leaves the critical section at offset 8, the same one GetCriticalSection returns, and
	/// reports 1. As LeaveCriticalSection requires, it must follow a successful enter on the same
	/// thread.
	/// </summary>
	internal static unsafe int Unlock(A.j* o)
	{
		LeaveCriticalSection((m.E*)((nint)(o) + 8));
		int __retval = 1;
		return __retval;
	}

	internal static unsafe void ReleaseMonitor(f.E* o)
	{
		ys((A.j*)o);
	}

	internal static unsafe void ReleaseEvent(N.l* o)
	{
		DestroyEvent((a.D*)o);
	}

	/// <summary>
	/// Stores the session pointer in word 1 of the reader. WriteCapturedData forwards captured
	/// bytes only while this word is non-zero, and storing null stops forwarding.
	/// </summary>
	internal static unsafe void SetSession(TesterNative.NativeReader* o, TesterNative.NativeSession* b)
	{
		((int*)(o))[1] = (int)b;
	}

	/// <summary>
	/// Reads the canonical 44-byte layout: 16-bit channel count at offset 22, 32-bit sample rate at
	/// 24, 16-bit bits per sample at 34, and sample data from 44 to the end. The returned reader
	/// sits at offset 44 and owns the open stream, so the caller closes it.
	/// </summary>
	internal static unsafe System.IO.BinaryReader ReadWavHeader(string strPath, int* a_Len, int* a_Channels, int* a_SampleRate, int* a_BitsPerSample)
	{
		System.IO.FileStream oFileStream = null;
		System.IO.BinaryReader oBinaryReader = null;
		oFileStream = new System.IO.FileStream(strPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
		try
		{
			oBinaryReader = new System.IO.BinaryReader((System.IO.Stream)(oFileStream));
			// Each 16-bit field is sign-extended into the full int the caller supplied.
			oFileStream.Position = 22L;
			*(int*)a_Channels = oBinaryReader.ReadInt16();
			oFileStream.Position = 24L;
			*(int*)a_SampleRate = oBinaryReader.ReadInt32();
			oFileStream.Position = 34L;
			*(int*)a_BitsPerSample = oBinaryReader.ReadInt16();
			*(int*)a_Len = (int)(oFileStream.Length) - 44;
			oFileStream.Position = 44L;
		}
		catch
		{
			oFileStream.Close();
			throw;
		}
		System.IO.BinaryReader __retval = oBinaryReader;
		return __retval;
	}

	/// <summary>
	/// Writes the same 44-byte layout that ReadWavHeader reads. It returns the open writer at byte
	/// 44 for the caller to append samples and close.
	/// </summary>
	internal static System.IO.BinaryWriter WriteWavHeader(string strPath, int a_Len, short a_Channels, int a_SampleRate, short a_BitsPerSample)
	{
		System.IO.BinaryWriter oBinaryWriter = null;
		System.IO.FileStream oFileStream = null;
		oBinaryWriter = null;
		oFileStream = new System.IO.FileStream(strPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
		oBinaryWriter = new System.IO.BinaryWriter((System.IO.Stream)(oFileStream));
		// This group of four and the group of eight that follows are fixed tag bytes; each
		// Write(sbyte) emits exactly one byte.
		oBinaryWriter.Write((sbyte)82);
		oBinaryWriter.Write((sbyte)73);
		oBinaryWriter.Write((sbyte)70);
		oBinaryWriter.Write((sbyte)70);
		oBinaryWriter.Flush();
		// The outer size field is written as 0 and is not updated here.
		oBinaryWriter.Write(0);
		oBinaryWriter.Write((sbyte)87);
		oBinaryWriter.Write((sbyte)65);
		oBinaryWriter.Write((sbyte)86);
		oBinaryWriter.Write((sbyte)69);
		oBinaryWriter.Write((sbyte)102);
		oBinaryWriter.Write((sbyte)109);
		oBinaryWriter.Write((sbyte)116);
		oBinaryWriter.Write((sbyte)32);
		oBinaryWriter.Flush();
		// Format chunk size 16, followed by format tag 1, the sample layout whose fixed offsets
		// ReadWavHeader assumes.
		oBinaryWriter.Write(16);
		oBinaryWriter.Write((short)1);
		oBinaryWriter.Write(a_Channels);
		oBinaryWriter.Write(a_SampleRate);
		// Byte rate is the sample rate times the bytes per frame: 44100 Hz stereo at 16 bits gives
		// 44100 * (16 * 2 / 8) = 176400. The next field is the frame size alone, 4 in that
		// example.
		oBinaryWriter.Write(a_SampleRate * (a_BitsPerSample * a_Channels / 8));
		oBinaryWriter.Write((short)(a_BitsPerSample * a_Channels / 8));
		oBinaryWriter.Write(a_BitsPerSample);
		oBinaryWriter.Write((sbyte)100);
		oBinaryWriter.Write((sbyte)97);
		oBinaryWriter.Write((sbyte)116);
		oBinaryWriter.Write((sbyte)97);
		// Data size is a_Len as given. The header totals 4+4+8+4+2+2+4+4+2+2+4+4 = 44 bytes,
		// matching ReadWavHeader's data offset.
		oBinaryWriter.Write(a_Len);
		System.IO.BinaryWriter __retval = oBinaryWriter;
		return __retval;
	}

	/// <summary>
	/// Under the session's critical section at offset 20, takes the count in word 4 and zeroes
	/// words 3 and 4 in one locked step, so no update can land between the read and the reset. If
	/// 480 were pending it returns 480, and ReadSampleCount then sees 0.
	/// </summary>
	internal static unsafe int ReadAndResetSamples(TesterNative.NativeSession* o)
	{
		EnterCriticalSection((m.E*)((nint)(o) + 20));
		int __retval;
		int copy = ((int*)(o))[4];
		((int*)(o))[3] = 0;
		((int*)(o))[4] = 0;
		LeaveCriticalSection((m.E*)((nint)(o) + 20));
		__retval = copy;
		return __retval;
	}

	/// <summary>
	/// Reads word 4 under the same lock as ReadAndResetSamples, without clearing it.
	/// </summary>
	internal static unsafe int ReadSampleCount(TesterNative.NativeSession* o)
	{
		EnterCriticalSection((m.E*)((nint)(o) + 20));
		int __retval;
		int __result = ((int*)(o))[4];
		LeaveCriticalSection((m.E*)((nint)(o) + 20));
		__retval = __result;
		return __retval;
	}

	/// <summary>
	/// Passes data and bytes to zp with the session stored by SetSession; aThis, samplerate and
	/// bytesuntilprocess are not consulted. With no session set, the data is dropped.
	/// </summary>
	internal static unsafe void WriteCapturedData(TesterNative.NativeReader* o, D.F* aThis, sbyte* data, int bytes, int samplerate, uint bytesuntilprocess)
	{
		if (((int*)(o))[1] != 0)
			zp(((int*)(o))[1], data, bytes);
	}

	/// <summary>
	/// Played data needs no handling here.
	/// </summary>
	internal static unsafe void HandlePlayedData(TesterNative.NativeWriter* o, D.F* aThis, sbyte* data, int bytes, int samplerate, uint bytesuntilprocess)
	{
	}

	/// <summary>
	/// Runs DestroyProcessor, then frees o's memory only when bit 0 of p is set. With p = 0 the
	/// object is torn down in place and its storage is left to the caller; o is returned either
	/// way.
	/// </summary>
	internal static unsafe void* DeleteProcessor(TesterNative.NativeProcessor* o, uint p)
	{
		DestroyProcessor(o);
		if ((p & 1u) != 0u)
			delete((void*)(o));
		void* __retval = (void*)(o);
		return __retval;
	}

	/// <summary>
	/// Readers and writers share the same teardown, ze on the object's base.
	/// </summary>
	internal static unsafe void DestroyReader(TesterNative.NativeReader* o)
	{
		ze((C.n*)(o));
	}

	internal static unsafe void DestroyWriter(TesterNative.NativeWriter* o)
	{
		ze((C.n*)(o));
	}

	/// <summary>
	/// Hands lp to aaf on o and returns o; AssignReference reaches this path.
	/// </summary>
	internal static unsafe k.c* AttachReference(k.c* o, D.M* lp)
	{
		aaf((m.L*)o, lp);
		return o;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInPrepareHeader(G.WaveInHandle* p0, M.WaveHeader* p1, uint p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int PropVariantClear(g.I* p0);

	/// <summary>
	/// Copies the held pointer word, then calls aah on the destination.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe H.F* CopyHolder(H.F* o, H.F* cp)
	{
		*(int*)o = *(int*)cp;
		aah(o);
		return o;
	}

	internal static unsafe NativeValueOps.g* GetDefaultStringManager()
	{
		NativeValueOps.g* __retval = AfxGetStringManager();
		return __retval;
	}

	internal static unsafe void ReleaseHolder(H.F* o)
	{
		aai(o);
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int CoInitialize(void* p0);

	/// <summary>
	/// Grows the 16-bit sample buffer in word 25 when the capacity in word 26 is below cBuffer. It
	/// never shrinks, and the old contents are discarded, not copied. cBuffer counts samples, so
	/// 160 requests 320 bytes; above 2147483647 the doubled size would not fit 32 bits, so the
	/// request saturates at 0xFFFFFFFF.
	/// </summary>
	internal static unsafe void EnsureBufferCapacity(TesterNative.NativeProcessor* o, uint cBuffer)
	{
		if ((uint)((int*)(o))[26] < cBuffer)
		{
			DeleteArray((void*)((int*)(o))[25]);
			uint s = (cBuffer <= 2147483647u ? cBuffer * 2u : 0xFFFFFFFFu);
			short* cFrames = (short*)NewArray(s);
			((int*)(o))[25] = (int)(cFrames);
			((int*)(o))[26] = (int)(cBuffer);
		}
	}

	/// <summary>
	/// Zeroes every handle and size field so later zero checks skip what was never opened:
	/// preprocessor word 4, encoder 5, decoder 6, buffer words 25 to 27. It also clears the two
	/// 36-byte SpeexBits blocks at offsets 28 and 64; the second ends at offset 100, exactly where
	/// word 25 begins.
	/// </summary>
	internal static unsafe TesterNative.NativeProcessor* InitializeSpeexState(TesterNative.NativeProcessor* o)
	{
		((int*)(o))[5] = 0;
		((int*)(o))[6] = 0;
		((int*)(o))[25] = 0;
		((int*)(o))[26] = 0;
		((int*)(o))[27] = 0;
		((int*)(o))[4] = 0;
		memset((void*)((nint)(o) + 28), 0, 36u);
		memset((void*)((nint)(o) + 64), 0, 36u);
		return o;
	}

	internal static unsafe void DestroyProcessor(TesterNative.NativeProcessor* o)
	{
		DisposeSpeexState(o);
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInUnprepareHeader(G.WaveInHandle* p0, M.WaveHeader* p1, uint p2);

	/// <summary>
	/// Frees the sample buffer, then releases each codec only if its handle is non-zero, destroying
	/// the SpeexBits block that belongs to it. Every field it releases is zeroed afterwards, so
	/// later checks here and in ResetSpeexEncoders skip them.
	/// </summary>
	internal static unsafe void DisposeSpeexState(TesterNative.NativeProcessor* o)
	{
		((int*)(o))[26] = 0;
		DeleteArray((void*)((int*)(o))[25]);
		((int*)(o))[25] = 0;
		if (((int*)(o))[5] != 0)
		{
			speex_encoder_destroy((void*)((int*)(o))[5]);
			speex_bits_destroy((m.SpeexBits*)((nint)(o) + 28));
		}
		if (((int*)(o))[6] != 0)
		{
			speex_decoder_destroy((void*)((int*)(o))[6]);
			speex_bits_destroy((m.SpeexBits*)((nint)(o) + 64));
		}
		if (((int*)(o))[4] != 0)
		{
			speex_preprocess_state_destroy((e.SpeexPreprocessState*)((int*)(o))[4]);
			((int*)(o))[4] = 0;
		}
		((int*)(o))[5] = 0;
		((int*)(o))[6] = 0;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void CoUninitialize();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern double ceil(double p0);

	/// <summary>
	/// Sends SpeexResetState to whichever of the encoder and decoder exist, clearing codec state
	/// without releasing anything. A processor with neither is left untouched.
	/// </summary>
	internal static unsafe void ResetSpeexEncoders(TesterNative.NativeProcessor* o)
	{
		if (0 != ((int*)(o))[5])
		{
			speex_encoder_ctl((void*)((int*)(o))[5], SpeexResetState, null);
		}
		if (0 != ((int*)(o))[6])
		{
			speex_decoder_ctl((void*)((int*)(o))[6], SpeexResetState, null);
		}
	}

	/// <summary>
	/// Reports 1 in every case.
	/// </summary>
	internal static unsafe int IsProcessorReady(TesterNative.NativeProcessor* o)
	{
		int __retval = 1;
		return __retval;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveOutOpen(A.WaveOutHandle** p0, uint p1, A.WaveFormat* p2, uint p3, uint p4, uint p5);

	/// <summary>
	/// Returns word 1 of the processor as an unsigned value.
	/// </summary>
	internal static unsafe uint GetProcessorValue(TesterNative.NativeProcessor* o)
	{
		uint i = (uint)(((int*)(o))[1]);
		uint __retval = i;
		return __retval;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveOutGetNumDevs();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int CoCreateInstance(m.n* p0, D.M* p1, uint p2, m.n* p3, void** p4);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveOutPrepareHeader(A.WaveOutHandle* p0, M.WaveHeader* p1, uint p2);

	/// <summary>
	/// Placement form: allocates nothing and returns _Where, so ConstructPointer and ConstructInt
	/// write into storage the caller already owns. The two-argument delete below is its matching
	/// no-op.
	/// </summary>
	internal static unsafe void* @new(uint __unnamed000, void* _Where)
	{
		void* __retval = _Where;
		return __retval;
	}

	internal static unsafe void delete(void* o, void* p)
	{
	}

	/// <summary>
	/// Zeroes the 16 bytes of the variant structure.
	/// </summary>
	internal static unsafe void PropVariantInit(g.I* pvar)
	{
		memset((void*)(pvar), 0, 16u);
	}

	/// <summary>
	/// Resumes the thread whose handle sits in word 11 and returns ResumeThread's result.
	/// </summary>
	internal static unsafe uint ResumeWorker(K.c* o)
	{
		uint __retval = ResumeThread((void*)((int*)(o))[11]);
		return __retval;
	}

	/// <summary>
	/// Each float helper widens its input to double, calls the C runtime import and narrows the
	/// result. The float overloads of log, pow and sqrt route here, so float expressions elsewhere
	/// in this class pick them over the double imports.
	/// </summary>
	internal static float logf(float _X)
	{
		float __retval = (float)(log((double)(_X)));
		return __retval;
	}

	internal static float powf(float _X, float _Y)
	{
		float __retval = (float)(pow((double)(_X), (double)(_Y)));
		return __retval;
	}

	internal static float sqrtf(float _X)
	{
		float __retval = (float)(sqrt((double)(_X)));
		return __retval;
	}

	internal static float log(float _X)
	{
		float __retval = logf(_X);
		return __retval;
	}

	internal static float pow(float _X, float _Y)
	{
		float __retval = powf(_X, _Y);
		return __retval;
	}

	internal static float sqrt(float _X)
	{
		float __retval = sqrtf(_X);
		return __retval;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern double floor(double p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveOutUnprepareHeader(A.WaveOutHandle* p0, M.WaveHeader* p1, uint p2);

	/// <summary>
	/// The lock object's critical section lives at offset 8; Unlock and the queue byte counters
	/// depend on this same offset.
	/// </summary>
	internal static unsafe m.E* GetCriticalSection(A.j* o)
	{
		m.E* __retval = (m.E*)((nint)(o) + 8);
		return __retval;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int TerminateThread(void* p0, uint p1);

	/// <summary>
	/// The container pointer lives in word 0; GetContainer reads the same word back.
	/// </summary>
	internal static unsafe b.C* SetContainer(b.C* o, J.a* _Pcont)
	{
		((int*)(o))[0] = (int)(_Pcont);
		return o;
	}

	internal static unsafe J.a* GetContainer(b.C* o)
	{
		J.a* __retval = (J.a*)(((int*)(o))[0]);
		return __retval;
	}

	/// <summary>
	/// Identity; returns o unchanged.
	/// </summary>
	internal static unsafe J.a* PassContainer(J.a* o)
	{
		return o;
	}

	internal static unsafe void ReleaseContainer(J.a* o)
	{
	}

	/// <summary>
	/// Clears word 0 so HasProxy reports false; InitIteratorCore calls this first.
	/// </summary>
	internal static unsafe N.f* ResetProxy(N.f* o)
	{
		((int*)(o))[0] = 0;
		return o;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int SetEvent(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern double log(double p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint WaitForSingleObject(void* p0, uint p1);

	/// <summary>
	/// Copies the deque's first word into the iterator, not the deque's address.
	/// ConstructIteratorBase calls this after its range check.
	/// </summary>
	internal static unsafe void AdoptProxy(N.f* o, J.a* _Pcont)
	{
		((int*)(o))[0] = ((int*)(_Pcont))[0];
	}

	/// <summary>
	/// True when word 0 holds any non-zero value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasProxy(N.f* o)
	{
		int q;
		if (((int*)(o))[0] != 0)
			q = 1;
		else
			q = 0;
		bool __retval = q != 0;
		return __retval;
	}

	/// <summary>
	/// The entry's text object sits at offset 12; GetEntryName reads an F.J the same way.
	/// </summary>
	internal static unsafe sbyte* GetEntryText(a.N* o)
	{
		sbyte* __retval = GetTextPointer((c.j*)((nint)(o) + 12));
		return __retval;
	}

	/// <summary>
	/// ReadCount, ReadQueueLength, ReadBufferLength and ReadTotal each return one word of their
	/// object (2, 3, 5 and 6) without locking.
	/// </summary>
	internal static unsafe int ReadCount(N.N* o)
	{
		int __retval = ((int*)(o))[2];
		return __retval;
	}

	internal static unsafe int ReadQueueLength(j.m* o)
	{
		int __retval = ((int*)(o))[3];
		return __retval;
	}

	internal static unsafe int ReadBufferLength(i.l* o)
	{
		int __retval = ((int*)(o))[5];
		return __retval;
	}

	internal static unsafe int ReadTotal(a.k* o)
	{
		int __retval = ((int*)(o))[6];
		return __retval;
	}

	/// <summary>
	/// These five initialisers copy the GUID constants into the matching CLSID and IID statics.
	/// Until one runs, its static keeps whatever it held before.
	/// </summary>
	internal static void InitDeviceEnumeratorClsid()
	{
		CLSID_MMDeviceEnumerator = _GUID_bcde0395_e52f_467c_8e3d_c4579291692e;
	}

	internal static void InitDeviceEnumeratorIid()
	{
		IID_IMMDeviceEnumerator = _GUID_a95664d2_9614_4f35_a746_de8db63617e6;
	}

	internal static void InitAudioClientIid()
	{
		IID_IAudioClient = _GUID_1cb9ad4c_dbfa_4c32_b178_c2f568a703b2;
	}

	internal static void InitRenderClientIid()
	{
		IID_IAudioRenderClient = _GUID_f294acfc_3146_4483_a7bf_addca7c260e2;
	}

	internal static void InitCaptureClientIid()
	{
		IID_IAudioCaptureClient = _GUID_c8adbd64_e71e_48a0_a4de_185c395cd317;
	}

	/// <summary>
	/// Treats every sample as 2 bytes: bytes / 2 gives samples, dividing by the rate gives seconds,
	/// and times 1000 gives milliseconds. Adding 0.5 before floor rounds to nearest. 32000 bytes at
	/// 16000 Hz gives 1000 ms, and 3 bytes at 1000 Hz gives 1.5 ms, rounded to 2.
	/// </summary>
	internal static uint BytesToPlayTime(uint ulByteCount, uint ulSampleRate)
	{
		uint __retval = (uint)(floor(ulByteCount / 2.0 / ulSampleRate * 1000.0 + 0.5));
		return __retval;
	}

	/// <summary>
	/// Reverses BytesToPlayTime with the same 2 bytes per sample, but truncates instead of
	/// rounding. 20 ms at 8000 Hz gives 20 * 8000 * 2 / 1000 = 320 bytes; 1 ms at 11025 Hz gives
	/// 22.05, truncated to 22.
	/// </summary>
	internal static uint PlayTimeToBytes(uint ulMsCount, uint ulSampleRate)
	{
		uint __retval = (uint)((double)ulMsCount * (double)ulSampleRate * 2.0 / 1000.0);
		return __retval;
	}

	/// <summary>
	/// Unrounded form of BytesToPlayTime: 3 bytes at 1000 Hz gives 1.5 ms.
	/// </summary>
	internal static double BytesToDoublePlayTime(uint ulByteCount, uint ulSampleRate)
	{
		double __retval = ulByteCount / 2.0 / ulSampleRate * 1000.0;
		return __retval;
	}

	/// <summary>
	/// Truncating form of PlayTimeToBytes for fractional times: 1.5 ms at 1000 Hz gives 3 bytes.
	/// </summary>
	internal static uint DoublePlayTimeToBytes(double ulMsCount, uint ulSampleRate)
	{
		uint __retval = (uint)(ulMsCount * ulSampleRate * 2 / 1000.0);
		return __retval;
	}

	/// <summary>
	/// Tracks the DC offset of a 16-bit block. It averages the samples and moves *zero one tenth of
	/// the way toward that average. A steady average of 100 from a start of 0 gives 10, then 19,
	/// then 27.1.
	/// </summary>
	internal static unsafe void CalculateZero16(short* data, int len, int sequence, float* zero)
	{
		int i;
		int sum = 0;
		for (i = 0; i < len; i++)
		{
			short sample = ((short*)(data))[i];
			// The running sum is a 32-bit int fed with 16-bit samples.
			sum += sample;
		}
		float avg = (float)sum / (float)len;
		*(float*)zero = (float)(*zero + ((double)avg - *zero) / 10.0);
	}

	/// <summary>
	/// Computes the root-mean-square distance of the samples from zero, truncates it to an int
	/// amplitude and converts that to decibels. Samples 3 and -3 around zero 0 give (9 + 9) / 2 =
	/// 9, root 3, amplitude 3.
	/// </summary>
	internal static unsafe void CalculateEnergy16(short* data, int len, float zero, float* energy)
	{
		int i;
		float sum = 0f;
		for (i = 0; i < len; i++)
		{
			float zero_sample = (float)(((short*)(data))[i] - (double)zero);
			sum = (float)(sum + (double)zero_sample * zero_sample);
		}
		int amplitude = (int)(sqrt(sum / (float)len));
		CalculateDecibelsFromAmplitude(amplitude, (float*)energy);
	}

	/// <summary>
	/// Plain 20-log relation in reverse: 20 dB gives 10, 0 dB gives 1 and -20 dB gives 0.1. It has
	/// none of the 100 offset or 32767 full scale used by CalculateDecibelsFromAmplitude.
	/// </summary>
	internal static unsafe void CalculateAmplitudeFromDecibels(float decibels, float* amplitude)
	{
		*(float*)amplitude = (float)(pow(10f, decibels / 20f));
	}

	/// <summary>
	/// Scales the amplitude against a full scale of 32767 and adds 100, so an amplitude of 32767
	/// maps to 100 and smaller amplitudes map lower. Any negative result is clamped to 0, including
	/// amplitude 0, where the logarithm is negative infinity.
	/// </summary>
	internal static unsafe void CalculateDecibelsFromAmplitude(int amplitude, float* decibels)
	{
		*(float*)decibels = (float)(100.0 + 20.0 * log((float)((float)amplitude / 32767.0)));
		if (*(float*)decibels < 0.0)
			*(float*)decibels = 0f;
	}

	/// <summary>
	/// A converter holds nothing to release, so DeleteConverter only frees memory.
	/// </summary>
	internal static unsafe void DestroyConverter(b.b* o)
	{
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern double pow(double p0, double p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern double sqrt(double p0);

	/// <summary>
	/// Calls afh with the format stored at offset 18 first and the one at offset 0 second;
	/// ConvertBackward passes the same pair in the opposite order. The output buffer and its length
	/// come back through aOutputData and aOutputLen.
	/// </summary>
	internal static unsafe void ConvertForward(b.b* o, byte* aSourceData, int aSourceLen, byte** aOutputData, int* aOutputLen)
	{
		afh(aSourceData, aSourceLen, aOutputData, aOutputLen, *(A.WaveFormat*)((nint)(o) + 18), *(A.WaveFormat*)((nint)(o) + 0));
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInStart(G.WaveInHandle* p0);

	internal static unsafe void ConvertBackward(b.b* o, byte* aSourceData, int aSourceLen, byte** aOutputData, int* aOutputLen)
	{
		afh(aSourceData, aSourceLen, aOutputData, aOutputLen, *(A.WaveFormat*)((nint)(o) + 0), *(A.WaveFormat*)((nint)(o) + 18));
	}

	/// <summary>
	/// Same pattern as DeleteProcessor: frees o only when bit 0 of p is set, and returns o either
	/// way.
	/// </summary>
	internal static unsafe void* DeleteConverter(b.b* o, uint p)
	{
		DestroyConverter(o);
		if ((p & 1u) != 0u)
			delete((void*)(o));
		void* __retval = (void*)(o);
		return __retval;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInStop(G.WaveInHandle* p0);

	/// <summary>
	/// Reads the used count in word 8 under the lock object at offset 36, whose critical section is
	/// at offset 44. It multiplies by word 5 after releasing the lock: 4 units used with 320 in
	/// word 5 give 1280.
	/// </summary>
	internal static unsafe int GetUsedBytes(j.m* o)
	{
		EnterCriticalSection(GetCriticalSection((A.j*)((nint)(o) + 36)));
		int __retval;
		int output = ((int*)(o))[8];
		LeaveCriticalSection(GetCriticalSection((A.j*)((nint)(o) + 36)));
		__retval = (int)(((int)(output) * ((int*)(o))[5]));
		return __retval;
	}

	/// <summary>
	/// Subtracts the used count in word 8 from the total in word 6 inside the lock, then scales by
	/// word 5. A total of 10 with 4 used and 320 in word 5 gives 6 * 320 = 1920.
	/// </summary>
	internal static unsafe int GetFreeBytes(j.m* o)
	{
		EnterCriticalSection(GetCriticalSection((A.j*)((nint)(o) + 36)));
		int __retval;
		int __result = (int)((((int*)(o))[6]) - ((int*)(o))[8]);
		LeaveCriticalSection(GetCriticalSection((A.j*)((nint)(o) + 36)));
		__retval = __result * ((int*)(o))[5];
		return __retval;
	}

	/// <summary>
	/// Completed headers need no handling here.
	/// </summary>
	internal static unsafe void OnHeaderDone(i.l* o, void* aHdr)
	{
	}

	/// <summary>
	/// Queue wrappers cast the queue to its underlying deque type and forward unchanged.
	/// GetQueueSize, for example, reads the deque's count from word 7 through GetDequeSize.
	/// </summary>
	internal static unsafe void DestroyQueue(f.g* o)
	{
		ahf((M.H*)(o));
	}

	internal static unsafe void DestroyIntQueue(c.d* o)
	{
		ahj((i.j*)(o));
	}

	internal static unsafe f.g* ConstructQueue(f.g* o)
	{
		aho((M.H*)(o));
		return o;
	}

	internal static unsafe uint GetQueueSize(f.g* o)
	{
		uint __retval = GetDequeSize((M.H*)(o));
		return __retval;
	}

	internal static unsafe sbyte** GetQueueFront(f.g* o)
	{
		sbyte** __retval = ahq((M.H*)(o));
		return __retval;
	}

	internal static unsafe void PushQueue(f.g* o, sbyte** _Val)
	{
		ahs((M.H*)(o), _Val);
	}

	internal static unsafe void PopQueue(f.g* o)
	{
		ahr((M.H*)(o));
	}

	/// <summary>
	/// The int queue follows the same pattern over the i.j deque.
	/// </summary>
	internal static unsafe c.d* ConstructIntQueue(c.d* o)
	{
		ahv((i.j*)(o));
		return o;
	}

	internal static unsafe void PushIntQueue(c.d* o, int* _Val)
	{
		ahx((i.j*)(o), _Val);
	}

	internal static unsafe void PopIntQueue(c.d* o)
	{
		ahw((i.j*)(o));
	}

	/// <summary>
	/// Each deque destroyer steps down one level to its base type, which forwards to the matching
	/// helper.
	/// </summary>
	internal static unsafe void DestroyIntDeque(N.I* o)
	{
		DestroyIntDequeBase((i.L*)(o));
	}

	internal static unsafe void DestroyDeque(B.f* o)
	{
		DestroyDequeBase((D.G*)(o));
	}

	internal static unsafe void DestroyIntDequeBase(i.L* o)
	{
		ahu((NativeValueOps.f*)(o));
	}

	internal static unsafe void DestroyDequeBase(D.G* o)
	{
		ahz((NativeRefOps.J*)(o));
	}

	/// <summary>
	/// Compares str1 with the characters of str2, read through GetStringChars; any non-zero result
	/// from EqualsChars counts as equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AreStringsEqual(NativeStructOps.NativeBuffer* str1, NativeStructOps.NativeBuffer* str2)
	{
		int q;
		if (EqualsChars(str1, GetStringChars((k.e*)(str2))) != 0)
			q = 1;
		else
			q = 0;
		bool __retval = q != 0;
		return __retval;
	}

	/// <summary>
	/// The element count lives in word 7 and the offset of the first element in word 6.
	/// IsDequeEmpty, GetDequeBegin and the range check in ConstructIteratorBase read the same two
	/// words.
	/// </summary>
	internal static unsafe uint GetDequeSize(M.H* o)
	{
		uint __retval = (uint)(((int*)(o))[7]);
		return __retval;
	}

	/// <summary>
	/// Builds the begin iterator in the caller's storage p at the first-element offset and returns
	/// p.
	/// </summary>
	internal static unsafe m.F* GetDequeBegin(M.H* o, m.F* p)
	{
		ConstructIterator(p, (uint)(((int*)(o))[6]), (J.a*)(o));
		m.F* __retval = p;
		return __retval;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsDequeEmpty(M.H* o)
	{
		int q;
		if (((int*)(o))[7] == 0)
			q = 1;
		else
			q = 0;
		bool __retval = q != 0;
		return __retval;
	}

	/// <summary>
	/// These allocators hold no state, so construction, copy and conversion just return o.
	/// </summary>
	internal static unsafe NativeRefOps.NativeRecord* InitRecordAllocator(NativeRefOps.NativeRecord* o)
	{
		return o;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe NativeRefOps.NativeRecord* InitRecordAllocator(NativeRefOps.NativeRecord* o, NativeRefOps.NativeRecord* p)
	{
		return o;
	}

	/// <summary>
	/// Frees through delete, matching AllocateRecords, which gets its memory from aju.
	/// </summary>
	internal static unsafe void DeallocateRecords(NativeRefOps.NativeRecord* o, sbyte** _Ptr, uint __unnamed001)
	{
		delete(_Ptr);
	}

	internal static unsafe sbyte** AllocateRecords(NativeRefOps.NativeRecord* o, uint _Count)
	{
		sbyte** __retval = aju(_Count, 0);
		return __retval;
	}

	/// <summary>
	/// Places a copy of the pointer at _Val into the slot at _Ptr through ConstructPointer.
	/// </summary>
	internal static unsafe void ConstructRecord(NativeRefOps.NativeRecord* o, sbyte** _Ptr, sbyte** _Val)
	{
		ConstructPointer(_Ptr, _Val);
	}

	internal static unsafe void DestroyRecord(NativeRefOps.NativeRecord* o, sbyte** _Ptr)
	{
		DestroyPointer(_Ptr);
	}

	internal static unsafe void DeallocateContainers(G.k* o, b.C* _Ptr, uint __unnamed001)
	{
		delete(_Ptr);
	}

	internal static unsafe void DeallocateMap(J.m* o, sbyte*** _Ptr, uint __unnamed001)
	{
		delete(_Ptr);
	}

	internal static unsafe void DestroyMapEntry(J.m* o, sbyte*** _Ptr)
	{
		DestroyMapPointer(_Ptr);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsIntDequeEmpty(i.j* o)
	{
		int q;
		if (((int*)(o))[7] == 0)
			q = 1;
		else
			q = 0;
		bool __retval = q != 0;
		return __retval;
	}

	/// <summary>
	/// Segment allocators are stateless like the record ones: construction and copy return o.
	/// </summary>
	internal static unsafe NativeValueOps.NativeSegment* InitSegmentAllocator(NativeValueOps.NativeSegment* o)
	{
		return o;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe NativeValueOps.NativeSegment* InitSegmentAllocator(NativeValueOps.NativeSegment* o, NativeValueOps.NativeSegment* p)
	{
		return o;
	}

	internal static unsafe void DeallocateSegments(NativeValueOps.NativeSegment* o, int* _Ptr, uint __unnamed001)
	{
		delete(_Ptr);
	}

	internal static unsafe int* AllocateSegments(NativeValueOps.NativeSegment* o, uint _Count)
	{
		int* __retval = akb(_Count, 0);
		return __retval;
	}

	internal static unsafe void ConstructSegment(NativeValueOps.NativeSegment* o, int* _Ptr, int* _Val)
	{
		ConstructInt(_Ptr, _Val);
	}

	internal static unsafe void DestroySegment(NativeValueOps.NativeSegment* o, int* _Ptr)
	{
		DestroyInt(_Ptr);
	}

	internal static unsafe void DeallocateSegmentMap(K.D* o, int** _Ptr, uint __unnamed001)
	{
		delete(_Ptr);
	}

	internal static unsafe void DestroySegmentMapEntry(K.D* o, int** _Ptr)
	{
		DestroyIntPointer(_Ptr);
	}

	/// <summary>
	/// Returns the element address that aji computes for the iterator.
	/// </summary>
	internal static unsafe sbyte** DereferenceIterator(m.F* o)
	{
		sbyte** __retval = aji((NativeStructOps.K*)(o));
		return __retval;
	}

	/// <summary>
	/// Delegates to the allocator at offset 12 of the deque, whose limit is fixed.
	/// </summary>
	internal static unsafe uint GetMaxDequeSize(M.H* o)
	{
		uint __retval = GetMaxRecordCount((NativeRefOps.NativeRecord*)((nint)(o) + 12));
		return __retval;
	}

	internal static unsafe sbyte*** AllocateMap(J.m* o, uint _Count)
	{
		sbyte*** __retval = akg(_Count, 0);
		return __retval;
	}

	internal static unsafe uint GetMaxIntDequeSize(i.j* o)
	{
		uint __retval = GetMaxSegmentCount((NativeValueOps.NativeSegment*)((nint)(o) + 12));
		return __retval;
	}

	internal static unsafe int** AllocateSegmentMap(K.D* o, uint _Count)
	{
		int** __retval = aki(_Count, 0);
		return __retval;
	}

	internal static unsafe m.F* ConstructIterator(m.F* o, uint _Off, J.a* _Pdeque)
	{
		ConstructIteratorBase((NativeStructOps.K*)(o), _Off, _Pdeque);
		return o;
	}

	/// <summary>
	/// Fixed at 1073741823 elements. Times the 4-byte element size that is 4294967292 bytes, the
	/// largest multiple of 4 that fits a 32-bit size. The fallback of 1 would apply only to a zero
	/// limit.
	/// </summary>
	internal static unsafe uint GetMaxRecordCount(NativeRefOps.NativeRecord* o)
	{
		uint v = 1073741823u;
		uint __retval;
		if (0u < v)
			__retval = v;
		else
			__retval = 1u;
		return __retval;
	}

	internal static unsafe uint GetMaxSegmentCount(NativeValueOps.NativeSegment* o)
	{
		uint v = 1073741823u;
		uint __retval;
		if (0u < v)
			__retval = v;
		else
			__retval = 1u;
		return __retval;
	}

	/// <summary>
	/// Clears the proxy word, then sends a null deque, or an offset outside the deque's range, to
	/// _invalid_parameter_noinfo. With offset 3 and count 5 in words 6 and 7, offsets 3 through 8
	/// pass, 8 being the end position. It then copies the deque's proxy word and stores the offset
	/// in word 1.
	/// </summary>
	internal static unsafe NativeStructOps.K* ConstructIteratorBase(NativeStructOps.K* o, uint _Off, J.a* _Pdeque)
	{
		InitIteratorBase((NativeStructOps.f*)(o));
		if (_Pdeque == null || ((uint)(((int*)(_Pdeque))[6]) > _Off || _Off > (uint)(((int*)(_Pdeque))[6] + ((int*)(_Pdeque))[7])))
			_invalid_parameter_noinfo();
		AdoptProxy((N.f*)(o), _Pdeque);
		((int*)(o))[1] = (int)(_Off);
		return o;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern uint waveInGetNumDevs();

	/// <summary>
	/// InitIteratorBase and InitIteratorCore both end in ResetProxy, so a new iterator starts with
	/// no proxy.
	/// </summary>
	internal static unsafe NativeStructOps.f* InitIteratorBase(NativeStructOps.f* o)
	{
		InitIteratorCore((C.h*)(o));
		return o;
	}

	internal static unsafe C.h* InitIteratorCore(C.h* o)
	{
		ResetProxy((N.f*)(o));
		return o;
	}

	internal static unsafe b.C* AllocateContainers(G.k* o, uint _Count)
	{
		b.C* __retval = akl(_Count, 0);
		return __retval;
	}

	internal static unsafe void ConstructPointer(sbyte** _Ptr, sbyte** _Val)
	{
		sbyte** p;
		void* __clrcall_arg_1 = (void*)(_Ptr);
		p = (sbyte**)(@new(4, __clrcall_arg_1));
		if (p != null)
			*(int*)p = *(int*)_Val;
	}

	/// <summary>
	/// Pointer and int elements need no teardown, so these destroy hooks and the range destroyers
	/// below do nothing.
	/// </summary>
	internal static unsafe void DestroyPointer(sbyte** _Ptr)
	{
	}

	internal static unsafe void DestroyMapPointer(sbyte*** _Ptr)
	{
	}

	internal static unsafe void ConstructInt(int* _Ptr, int* _Val)
	{
		int* p;
		void* __clrcall_arg_1 = (void*)(_Ptr);
		p = (int*)(@new(4, __clrcall_arg_1));
		if (p != null)
			*(int*)p = *(int*)_Val;
	}

	internal static unsafe void DestroyInt(int* _Ptr)
	{
	}

	internal static unsafe void DestroyIntPointer(int** _Ptr)
	{
	}

	/// <summary>
	/// Allocator conversions carry no state across types and return o.
	/// </summary>
	internal static unsafe J.m* ConvertMapAllocator(J.m* o, NativeRefOps.NativeRecord* p)
	{
		return o;
	}

	internal static unsafe K.D* ConvertSegmentMapAllocator(K.D* o, NativeValueOps.NativeSegment* p)
	{
		return o;
	}

	internal static unsafe G.k* ConvertContainerAllocator(G.k* o, NativeRefOps.NativeRecord* p)
	{
		return o;
	}

	internal static unsafe G.k* ConvertContainerAllocator(G.k* o, NativeValueOps.NativeSegment* p)
	{
		return o;
	}

	/// <summary>
	/// Forwards with a default tag to the two-argument overload, which dereferences _It once.
	/// </summary>
	internal static unsafe sbyte*** UnwrapMapIterator(sbyte**** _It)
	{
		sbyte*** __retval = UnwrapMapIterator(_It, default(NativeStructOps.d));
		return __retval;
	}

	/// <summary>
	/// Returns a default category value that exists only to select overloads.
	/// </summary>
	internal static unsafe NativeValueOps.k GetMapIteratorCategory(sbyte**** o, sbyte**** p)
	{
		NativeValueOps.k q = default(NativeValueOps.k);
		return q;
	}

	/// <summary>
	/// Counts 4-byte slots as the byte distance divided by 4. A 12-byte span copies 3 pointers and
	/// returns _Dest + 12, the slot after the last one written. memmove_s tolerates overlap, and an
	/// empty range copies nothing but still returns _Dest.
	/// </summary>
	internal static unsafe sbyte*** CopyMapPointers(sbyte*** _First, sbyte*** _Last, sbyte*** _Dest, J.m* __unnamed003, NativeValueOps.k __unnamed004, c.B __unnamed005)
	{
		uint _Count = (uint)(int)(((nint)(_Last) - (nint)(_First)) >> 2);
		sbyte*** __retval;
		sbyte*** v = (sbyte***)((nint)(_Dest) + (int)(_Count * 4u));
		if (_Count > 0u)
			memmove_s((void*)(_Dest), _Count * 4u, (void*)(_First), _Count * 4u);
		__retval = v;
		return __retval;
	}

	/// <summary>
	/// Fills _Count slots with the value at _Val through aku.
	/// </summary>
	internal static unsafe void FillMapPointers(sbyte*** _First, uint _Count, sbyte*** _Val, J.m* __unnamed003, NativeValueOps.k __unnamed004, c.B __unnamed005)
	{
		aku(_First, _Count, _Val);
	}

	internal static unsafe void DestroyMapRange(sbyte*** _First, sbyte*** _Last, J.m* _Al, NativeValueOps.k __unnamed003)
	{
	}

	internal static unsafe int** UnwrapSegmentIterator(int*** _It)
	{
		int** __retval = UnwrapSegmentIterator(_It, default(NativeStructOps.d));
		return __retval;
	}

	internal static unsafe NativeValueOps.k GetSegmentIteratorCategory(int*** o, int*** p)
	{
		NativeValueOps.k q = default(NativeValueOps.k);
		return q;
	}

	/// <summary>
	/// Same arithmetic as CopyMapPointers for int-pointer slots: a 12-byte span copies 3 entries
	/// and returns _Dest + 12.
	/// </summary>
	internal static unsafe int** CopySegmentPointers(int** _First, int** _Last, int** _Dest, K.D* __unnamed003, NativeValueOps.k __unnamed004, c.B __unnamed005)
	{
		uint _Count = (uint)(int)(((nint)(_Last) - (nint)(_First)) >> 2);
		int** __retval;
		int** v = (int**)((nint)(_Dest) + (int)(_Count * 4u));
		if (_Count > 0u)
			memmove_s((void*)(_Dest), _Count * 4u, (void*)(_First), _Count * 4u);
		__retval = v;
		return __retval;
	}

	internal static unsafe void FillSegmentPointers(int** _First, uint _Count, int** _Val, K.D* __unnamed003, NativeValueOps.k __unnamed004, c.B __unnamed005)
	{
		akv(_First, _Count, _Val);
	}

	internal static unsafe void DestroySegmentRange(int** _First, int** _Last, K.D* _Al, NativeValueOps.k __unnamed003)
	{
	}

	internal static unsafe sbyte*** UnwrapMapIterator(sbyte**** _It, NativeStructOps.d __unnamed001)
	{
		sbyte*** __retval = *(sbyte****)_It;
		return __retval;
	}

	internal static unsafe int** UnwrapSegmentIterator(int*** _It, NativeStructOps.d __unnamed001)
	{
		int** __retval = *(int***)_It;
		return __retval;
	}

	/// <summary>
	/// GetMapFillTag and GetSegmentFillTag return o unchanged and only select an overload.
	/// </summary>
	internal static unsafe b.G* GetMapFillTag(b.G* o, sbyte**** p)
	{
		b.G* __retval = o;
		return __retval;
	}

	internal static unsafe b.G* GetSegmentFillTag(b.G* o, int*** p)
	{
		b.G* __retval = o;
		return __retval;
	}

	/// <summary>
	/// Writes the single 4-byte value at _Val into each of _Count consecutive slots, counting down.
	/// With _Count 0 nothing is written.
	/// </summary>
	internal static unsafe void FillMapPointersCore(sbyte*** _First, uint _Count, sbyte*** _Val, c.B __unnamed003)
	{
		while (0u < _Count)
		{
			_Count = _Count - 1u;
			*(int*)_First = *(int*)_Val;
			_First = (sbyte***)((nint)(_First) + 4);
		}
	}

	internal static unsafe void FillSegmentPointersCore(int** _First, uint _Count, int** _Val, c.B __unnamed003)
	{
		while (0u < _Count)
		{
			_Count = _Count - 1u;
			*(int*)_First = *(int*)_Val;
			_First = (int**)((nint)(_First) + 4);
		}
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern unsafe int memmove_s(void* p0, uint p1, void* p2, uint p3);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void* _getFiberPtrId();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void _amsg_exit(int p0);

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void ReportLoadFailure(string p0, System.Exception p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void ReportLoadFailure(string p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void ReportUnknownFailure();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void ReportNestedFailure(System.Exception p0, System.Exception p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void RegisterUnloadHandler(System.EventHandler p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern int __FrameUnwindFilter(d.K* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void terminate();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void* _encode_pointer(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void* _decode_pointer(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void* _encoded_null();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern b.A.B* ConstructFacet(b.A.B* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void AcquireLock(int p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void ReleaseLock(int p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void abort();

	/// <summary>
	/// All-ones in __native_dllmain_reason means no reason was recorded.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasDllMainReason()
	{
		int q;
		if (__native_dllmain_reason == 0xFFFFFFFFu)
			q = 0;
		else
			q = 1;
		bool __retval = (byte)(q) != 0;
		return __retval;
	}

	/// <summary>
	/// A recorded reason of 1 is the attach case here, and 0 is the detach case in IsProcessDetach.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessAttach()
	{
		bool __retval = (byte)((__native_dllmain_reason == 1u ? 1 : 0)) != 0;
		return __retval;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessDetach()
	{
		bool __retval = (byte)((__native_dllmain_reason == 0 ? 1 : 0)) != 0;
		return __retval;
	}

	/// <summary>
	/// Same all-ones test applied to __native_vcclrit_reason.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasVcclritReason()
	{
		int q;
		if (__native_vcclrit_reason == 0xFFFFFFFFu)
			q = 0;
		else
			q = 1;
		bool __retval = (byte)(q) != 0;
		return __retval;
	}

	/// <summary>
	/// True when no loader reason was recorded, when a vcclrit reason was, or when the recorded
	/// reason is neither 1 nor 0. Only a plain attach or detach with no vcclrit reason returns
	/// false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsNativeInit()
	{
		if (!HasDllMainReason())
			return true;
		if (HasVcclritReason())
			return true;
		return !IsProcessAttach() && !IsProcessDetach();
	}

	/// <summary>
	/// Calls GC.KeepAlive on a fresh boxed int and returns 0.
	/// </summary>
	internal static unsafe int KeepCookieAlive(void* cookie)
	{
		System.GC.KeepAlive((object)int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when alj() holds while tc is false, or when alk() holds while te is false and the
	/// native startup state is zero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsManagedInit()
	{
		int q;
		if ((alj() && !tc) || (alk() && !te && (int)__native_startup_state == 0))
			q = 1;
		else
			q = 0;
		bool __retval = (byte)(q) != 0;
		return __retval;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetDomainFlag()
	{
		bool __retval = td;
		return __retval;
	}

	/// <summary>
	/// Each Reset method restores one static to its default and touches nothing else, so their
	/// order does not matter.
	/// </summary>
	internal static void ResetAppDomainAttached()
	{
		appDomainAttached = 0;
	}

	internal static void ResetExitHandled()
	{
		exitHandled = 0;
	}

	internal static void ResetDefaultDomainFlag()
	{
		defaultDomainFlag = false;
	}

	internal static void ResetInitStage3()
	{
		initStage3 = default;
	}

	internal static void ResetInitStage2()
	{
		initStage2 = default;
	}

	internal static void ResetInitStage4()
	{
		initStage4 = default;
	}

	internal static void ResetInitStage1()
	{
		initStage1 = default;
	}

	/// <summary>
	/// Stores this stage's failure text in the module's error handle before calling aln, so a
	/// failure inside aln is reported with this message.
	/// </summary>
	internal static unsafe void InitializeDefaultDomain(D.g* o)
	{
		SetModuleError((l.M*)(o), "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		aln();
	}

	/// <summary>
	/// Sets the registration-stage failure text, then registers HandleDomainUnload through
	/// RegisterUnloadHandler.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void RegisterUnloadEvents(D.g* o)
	{
		SetModuleError((l.M*)(o), "The C++ module failed to load during registration for the unload events.\n");
		RegisterUnloadHandler(new System.EventHandler(HandleDomainUnload));
	}

	internal static void CallAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback and clears tc. Only when tn is set does it run _cexit, reset the native
	/// startup state and clear tn. te is cleared last, and the result is always 0.
	/// </summary>
	internal static unsafe int RunExitCallbacks(void* cookie)
	{
		_exit_callback();
		tc = false;
		if (tn)
		{
			_cexit();
			__native_startup_state = default;
			tn = false;
		}
		te = false;
		return 0;
	}

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[System.Security.SuppressUnmanagedCodeSecurity]
	public static extern void* memmove(void* p0, void* p1, uint p2);

	/// <summary>
	/// Runs its body at most once per domain: appDomainAttached must be non-zero and this call must
	/// be the one that swaps exitHandled from 0 to 1. It then decrements tf, runs the app exit
	/// callback, and calls ame only if its own decrement brought tf to zero.
	/// </summary>
	[System.Runtime.ConstrainedExecution.PrePrepareMethod]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal static void HandleDomainUnload(object source, System.EventArgs arguments)
	{
		if (appDomainAttached != 0 && (System.Threading.Interlocked.Exchange(ref exitHandled, 1) == 0))
		{
			bool isLastToComplete = System.Threading.Interlocked.Decrement(ref tf) == 0;
			_app_exit_callback();
			if (isLastToComplete)
				ame();
		}
	}

	/// <summary>
	/// Undoes the tf increment made by InitializeCppModule and runs the app exit callback, calling
	/// ame if that decrement was the last. A failure during this is reported alongside the original
	/// exception, which may be null.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal static unsafe void HandleUnloadException(D.g* o, System.Exception innerException)
	{
		try
		{
			bool isLastToComplete = System.Threading.Interlocked.Decrement(ref tf) == 0;
			CallAppExitCallback();
			if (isLastToComplete)
				ame();
		}
		catch (System.Exception __sys_exc)
		{
			ReportNestedFailure(innerException, __sys_exc);
		}
		catch
		{
			ReportNestedFailure(innerException, null);
		}
	}

	/// <summary>
	/// Sets the generic failure text, increments tf and runs amb. The increment and its flag sit in
	/// the finally of an empty try inside a constrained region, so an abort cannot fall between
	/// them. The catch blocks use that flag to decide whether HandleUnloadException must undo the
	/// count before ReportLoadFailure receives the message currently held in the error handle.
	/// </summary>
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void InitializeCppModule(D.g* o)
	{
		bool threadIncremented = false;
		System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetModuleError((l.M*)(o), "The C++ module failed to load.\n");
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				System.Threading.Interlocked.Increment(ref tf);
				threadIncremented = true;
			}
			amb(o);
		}
		catch (System.Exception __sys_exc)
		{
			if (threadIncremented)
				HandleUnloadException(o, __sys_exc);
			ReportLoadFailure(GetModuleError((l.M*)(o)), __sys_exc);
		}
		catch
		{
			if (threadIncremented)
				HandleUnloadException(o, null);
			ReportLoadFailure(GetModuleError((l.M*)(o)), (System.Exception)null);
		}
	}

	/// <summary>
	/// Allocates the error GCHandle that SetModuleError and GetModuleError need; DestroyModuleScope
	/// frees it and must come last.
	/// </summary>
	internal static unsafe D.g* ConstructModuleScope(D.g* o)
	{
		AllocModuleHandle((l.M*)(o));
		return o;
	}

	internal static unsafe void DestroyModuleScope(D.g* o)
	{
		FreeModuleHandle((l.M*)(o));
	}

	/// <summary>
	/// Allocates a normal GCHandle with a null target and stores its raw value in o's first pointer
	/// slot.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe l.M* AllocModuleHandle(l.M* o)
	{
		System.IntPtr handle = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null);
		((void**)(o))[0] = handle.ToPointer();
		l.M* __retval = o;
		return __retval;
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void FreeModuleHandle(l.M* o)
	{
		nint handle = new System.IntPtr(((void**)(o))[0]);
		System.Runtime.InteropServices.GCHandle tmp = (System.Runtime.InteropServices.GCHandle)handle;
		tmp.Free();
		((void**)(o))[0] = null;
	}

	/// <summary>
	/// Replaces the handle's target string. The last message set is the one GetModuleError returns,
	/// which the load-failure reports in InitializeCppModule depend on.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe l.M* SetModuleError(l.M* o, string t)
	{
		nint handle = new System.IntPtr(((void**)(o))[0]);
		System.Runtime.InteropServices.GCHandle tmp = (System.Runtime.InteropServices.GCHandle)handle;
		tmp.Target = t;
		l.M* __retval = o;
		return __retval;
	}

	internal static unsafe string GetModuleError(l.M* o)
	{
		nint handle = new System.IntPtr(((void**)(o))[0]);
		System.Runtime.InteropServices.GCHandle tmp = (System.Runtime.InteropServices.GCHandle)handle;
		string __retval = (string)(tmp.Target);
		return __retval;
	}

	/// <summary>
	/// Returns the GCHandle itself boxed as a ValueType, not the object it refers to, or null when
	/// no handle value is stored.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe System.ValueType GetManagedValue()
	{
		if (managedValueHandle != null)
		{
			nint handle = new System.IntPtr(managedValueHandle);
			return (System.ValueType)System.Runtime.InteropServices.GCHandle.FromIntPtr(handle);
		}
		return null;
	}

	/// <summary>
	/// Clears the stored handle value before passing value to amr.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void SetManagedValue(object value)
	{
		managedValueHandle = null;
		amr(value);
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool HasManagedValue()
	{
		int q;
		if (ams() == null)
			q = 0;
		else
			q = 1;
		bool __retval = (byte)(q) != 0;
		return __retval;
	}

	/// <summary>
	/// Creates a fresh object through amr only when none exists, restarting the count at zero, then
	/// counts this call. Each call must be balanced by DecrementInitLock or ReleaseInitLock. Three
	/// calls followed by three releases run amt once, on the last release.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void EnsureManagedValue()
	{
		if (!HasManagedValue())
		{
			object o = new global::System.Object();
			managedValueHandle = null;
			amr(o);
			initLockCount = 0;
		}
		initLockCount = (initLockCount + 1);
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static void DecrementInitLock()
	{
		initLockCount = (initLockCount - 1);
		if (initLockCount == 0)
			amt();
	}

	/// <summary>
	/// Enters the monitor of the object from ams() without first checking that it exists, unlike
	/// TryEnterValueLock; ExitValueLock must follow on the same thread.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static void EnterValueLock()
	{
		System.Threading.Monitor.Enter(ams());
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static void ExitValueLock()
	{
		System.Threading.Monitor.Exit(ams());
	}

	/// <summary>
	/// Returns true only when an object existed and its monitor was entered; an exit call should
	/// follow only in that case.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool TryEnterValueLock()
	{
		bool hasLock = false;
		if (HasManagedValue())
		{
			System.Threading.Monitor.Enter(ams());
			hasLock = true;
		}
		return hasLock;
	}

	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool TryExitValueLock()
	{
		bool hasLock = false;
		if (HasManagedValue())
		{
			System.Threading.Monitor.Exit(ams());
			hasLock = true;
		}
		return hasLock;
	}

	/// <summary>
	/// Counts a user through EnsureManagedValue, then reports whether an object is now present.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool EnsureAndCheckManagedValue()
	{
		EnsureManagedValue();
		return HasManagedValue();
	}

	[System.Diagnostics.DebuggerStepThrough]
	internal static void ReleaseInitLock()
	{
		initLockCount = (initLockCount - 1);
		if (initLockCount == 0)
			amt();
	}

	/// <summary>
	/// Reserves a 128-byte block, room for 32 four-byte function pointers, and stores it encoded as
	/// both begin and end of the list, so the list starts empty with capacity 32. Returns 1 only
	/// when an object is in place; otherwise nothing is allocated and 0 comes back.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe int _initatexit_m()
	{
		bool lockTaken = true;
		int ret = 0;
		if (EnsureAndCheckManagedValue() == lockTaken)
		{
			System.IntPtr size = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			ts = (delegate*<void>*)_encode_pointer(size.ToPointer());
			tt = ts;
			tr = 32u;
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// Same allocation for the per-domain list, but it returns 1 even when no object is in place
	/// and nothing was allocated.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe int _initatexit_app_domain()
	{
		bool lockTaken = true;
		if (EnsureAndCheckManagedValue() == lockTaken)
		{
			System.IntPtr size = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(size.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return (1);
	}

	/// <summary>
	/// Returns the text object's pointer at offset 12 of the entry, the same layout GetEntryText
	/// reads.
	/// </summary>
	internal static unsafe sbyte* GetEntryName(F.J* o)
	{
		sbyte* __retval = GetTextPointer((c.j*)((nint)(o) + 12));
		return __retval;
	}

	/// <summary>
	/// Registers pf for module exit; any non-zero result from _atexit_m_appdomain aborts the
	/// process.
	/// </summary>
	internal static unsafe void _AtModuleExit_m(delegate*<void> pf)
	{
		if (_atexit_m_appdomain(pf) != 0)
			abort();
	}

	/// <summary>
	/// Node layout: word 0 links to the next node and word 1 holds the facet pointer;
	/// PushFacetEntry and _Fac_tidy_m use the same layout.
	/// </summary>
	internal static unsafe K.f* ConstructFacetEntry(K.f* o, K.f* _Nextarg, b.A.B* _Facptrarg)
	{
		((int*)(o))[0] = (int)(_Nextarg);
		((int*)(o))[1] = (int)(_Facptrarg);
		return o;
	}

	/// <summary>
	/// Under lock 0, unlinks nodes from the head uy one at a time and deletes each with flag 1,
	/// which frees its memory, until the list is empty. The lock is taken in the finally of an
	/// empty try so the acquire and lockAcquired cannot be split by an abort. The outer finally
	/// releases it only if it was taken.
	/// </summary>
	internal static unsafe void _Fac_tidy_m()
	{
		K.f* p;
		int lockToken = 0;
		bool lockAcquired = false;
		System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				AcquireLock(lockToken);
				lockAcquired = true;
			}
			while (uy != null)
			{
				p = uy;
				uy = (K.f*)(((int*)(uy))[0]);
				DeleteFacetEntry(p, 1u);
			}
		}
		finally
		{
			if (lockAcquired)
				ReleaseLock(lockToken);
		}
	}

	/// <summary>
	/// Runs anp on the node, then frees it when bit 0 of p is set; _Fac_tidy_m always passes 1.
	/// </summary>
	internal static unsafe void* DeleteFacetEntry(K.f* o, uint p)
	{
		anp(o);
		if ((p & 1u) != 0u)
			delete((void*)(o));
		void* __retval = (void*)(o);
		return __retval;
	}

	/// <summary>
	/// On the first push, while the list is empty, registers _Fac_tidy_m for module exit. It then
	/// allocates an 8-byte node and links it at the head, so entries come back in reverse order of
	/// registration. If filling the node throws before dirty_flag is set, the finally frees it.
	/// </summary>
	internal static unsafe void PushFacetEntry(b.A.B* o)
	{
		K.f* p;
		if (uy == null)
			_AtModuleExit_m(&_Fac_tidy_m);
		p = (K.f*)(@new(8u));
		bool dirty_flag = false;
		K.f* __retval;
		try
		{
			if (p != null)
			{
				((int*)(p))[0] = (int)(uy);
				((int*)(p))[1] = (int)(o);
				__retval = p;
			}
			else
				__retval = null;
			dirty_flag = true;
		}
		finally
		{
			if (!dirty_flag)
				delete((void*)(p));
		}
		uy = __retval;
	}

	/// <summary>
	/// Returns o without copying anything from p.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal static unsafe NativeValueOps.NativeValue* CopyValue(NativeValueOps.NativeValue* o, NativeValueOps.NativeValue* p)
	{
		return o;
	}

	/// <summary>
	/// Module of type l.B, in which ResolveFunctionPointer looks up method tokens.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static System.ModuleHandle GetCurrentModuleHandle()
	{
		return typeof(l.B).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the numeric value of methodToken as a metadata token, resolves it in the current
	/// module and returns the method's native entry point as a function pointer. A value that is
	/// not a method token in this module fails inside ResolveMethodHandle.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		System.IntPtr fptr;
		System.RuntimeMethodHandle methodHandle;
		System.ModuleHandle moduleHandle = GetCurrentModuleHandle();
		methodHandle = moduleHandle.ResolveMethodHandle((int)(void*)methodToken);
		fptr = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)fptr.ToPointer();
	}
}
