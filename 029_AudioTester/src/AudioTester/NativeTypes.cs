using System;

// The native half of the tester (C++: context, stream, reader, writer, session, speex processor) was never decompiled
// and Module1.cs stays out of the build. Tester.cs keeps pointers to these types; they stay opaque and null, since the
// managed half (TesterDevices.cs) records and plays through the sound device stand-in.
namespace TesterNative
{
	internal struct NativeContext { }
	internal struct NativeStream { }
	internal struct NativeWriter { }
	internal struct NativeReader { }
	internal struct NativeSession { }
	internal struct NativeProcessor { }
}

internal unsafe partial class Module1
{
	// Speex encoding and decoding of a block; no speex codec is served here, so no processor is ever created.
	internal static void SpeexEncode(TesterNative.NativeProcessor* processor, sbyte* inData, uint inSize, sbyte* outData, uint outSize, uint* consumed, int* isSilence)
	{
		throw new NotSupportedException("No speex codec");
	}

	internal static void SpeexDecode(TesterNative.NativeProcessor* processor, sbyte* inData, uint inSize, sbyte* outData, uint outSize, uint* consumed, int* isSilence)
	{
		throw new NotSupportedException("No speex codec");
	}
}
