/*
 * Declares the Win32 high-resolution counter functions and two integer helpers. Sort is an
 * in-place bubble sort that repeats passes until one makes no swap, then returns the same array.
 * And uses Sort to intersect two ranges.
 */
using System;
using System.Runtime.InteropServices;
using SYNEVEL.FileUtility;

namespace SYNEVEL.FileUtility {
internal class Module1
{
	// Helpers
	[DllImport("Kernel32.dll", EntryPoint="QueryPerformanceFrequency")]
	public static extern unsafe bool QueryPerformanceFrequency(long* a_piFrequency);

	[DllImport("KERNEL32", EntryPoint="QueryPerformanceCounter")]
	public static extern unsafe bool QueryPerformanceCounter(long* a_piPerformanceCounter);

	internal static int[] Sort(int[] a_Array)
	{
		bool flag;
		do
		{
			flag = false;
			int num = 0;
			if (0 < a_Array.Length - 1)
			{
				do
				{
					int num2 = a_Array[num];
					int num3 = num + 1;
					int num4 = a_Array[num3];
					if (num2 > num4)
					{
						int num5 = num4;
						a_Array[num3] = num2;
						a_Array[num] = num5;
						flag = true;
					}
					num = num3;
				} while (num < a_Array.Length - 1);
			}
		} while (flag);
		return a_Array;
	}

	internal static Missing And(int a_Pos, int a_Len, int a_Pos2, int a_Len2)
	{
		int[] array = new int[4];
		array[0] = a_Pos;
		int num = a_Len + a_Pos;
		array[1] = num;
		array[2] = a_Pos2;
		array[3] = a_Pos2 + a_Len2;
		array = Module1.Sort(array);
		// If the first range's endpoints sort to the lowest or highest pair, it lies wholly before
		// or after the second (touching counts), so null is returned; otherwise the middle two
		// endpoints bound the overlap, e.g. [2,6) and [4,10) sort to 2,4,6,10, giving Pos 4, Len
		// 2.
		if ((array[0] == a_Pos && array[1] == num) || (array[2] == a_Pos && array[3] == num))
		{
			return null;
		}
		Missing result = new Missing();
		int num2 = array[1];
		result.Pos = num2;
		result.Len = array[2] - num2;
		return result;
	}
}
}
