using System;
using System.IO.Ports;
using System.Security.Cryptography;

namespace ScreenTransfer
{
    ///<summary>
    ///This is a class with static functions that will help implementing the ERM code.
    ///It contains functions for constructing the parity check matrix, and functions for
    ///checking if a matrix is correct (do not have a zero column) and for calculating
    ///the standard form of a matrix.
    ///</summary>
    public class Matrix
    {
        public ushort[][] mMatrix;
        public int mColumns;

        public Matrix(int n, int m)
        {
            mColumns = n;
            mMatrix = new ushort[n + m][];
            for (int i = 0; i < n + m; i++)
                mMatrix[i] = new ushort[n];
        }

        public Matrix(ushort[][] matrix)
        {
            mColumns = matrix[0].Length;
            mMatrix = matrix;
        }

        public static bool CheckMatrix(ushort[][] m)
        {
            Matrix matrix = new Matrix(m);
            return Matrix.CheckMatrix(matrix);
        }

        public static bool CheckMatrix(Matrix m)
        {
            for (int i = 0; i < m.mColumns; i++)
            {
                int j = 0;
                for (; j < m.mMatrix[i].Length; j++)
                    if (m.mMatrix[i][j] != 0) break;

                if (j == m.mMatrix[i].Length) return false;
            }
            return true;
        }

        public static ushort[][] GetVandermondeMatrix(int n, int m)
        {
            ushort[][] V = new ushort[n + m][];
            for (int i = 0; i < n + m; i++)
                V[i] = new ushort[n];

            for (ushort i = 0; i < n; i++)
                for (ushort j = 0; j < n + m; j++)
                    V[j][i] = GFArithmetics.Pow(j, i);

            return V;
        }

        public static ushort[][] GetInformationDispersalMatrix(int n, int m)
        {
            ushort[][] V = GetVandermondeMatrix(n, m);

            for (int i = 0; i < n; i++)
            {
                if (V[i][i] == 0)
                    for (int j = i + 1; j < n; j++)
                        if (V[i][j] == 0)
                            for (int k = 0; k < n + m; k++)
                            {
                                ushort temp = V[k][i];
                                V[k][i] = V[k][j];
                                V[i][j] = temp;
                            }

                if (V[i][i] != 1)
                {
                    ushort mul = GFArithmetics.Divide(1, V[i][i]);
                    for (int l = 0; l < n + m; l++)
                        V[l][i] = GFArithmetics.Multiply(mul, V[l][i]);
                }

                for (int j = 0; j < n; j++)
                {
                    ushort mul = V[i][j];
                    if (j == i) continue;
                    if (mul != 0)
                        for (int l = 0; l < n + m; l++)
                            V[l][j] = (ushort)(V[l][j] ^ GFArithmetics.Multiply(mul, V[l][i]));
                }
            }
            return V;
        }

        public static ushort[][] GetInverse(ushort[][] m)
        {
            int n = m[0].Length;
            ushort[][] A = new ushort[n][];
            ushort[][] result = new ushort[n][];
            for (int i = 0; i < n; i++)
            {
                A[i] = new ushort[2 * n];
                result[i] = new ushort[n];
            }

            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    A[j][i] = m[j][i];

            for (int i = n; i < 2 * n; i++)
                for (int j = 0; j < n; j++)
                    A[j][i] = (ushort)(((i - n) == j) ? 1 : 0);


            for (int i = 0; i < n - 1; i++)
            {
                for (int j = i; j < n; j++)
                {
                    int k = j;
                    for (int l = j; l < n; l++)
                        if (A[l][i] > A[k][i])
                            k = l;

                    for (int l = 0; l < 2 * n; l++)
                    {
                        ushort t = A[j][l];
                        A[j][l] = A[k][l];
                        A[k][l] = t;
                    }
                }

                for (int j = i; j < n - 1; j++)
                {
                    ushort mul = GFArithmetics.Divide(A[j + 1][i], A[i][i]);
                    for (int l = i; l < 2 * n; l++)
                    {
                        ushort result2 = (ushort)(A[j + 1][l] ^ GFArithmetics.Multiply(mul, A[i][l]));
                        A[j + 1][l] = result2;
                    }
                }

                if (A[i][i] == 0)
                    throw new InvalidOperationException("Matrix has no inverse!");
            }

            for (int i = n - 1; i >= 0; i--)
            {
                for (int j = i; j > 0; j--)
                {
                    ushort mul = GFArithmetics.Divide(A[j - 1][i], A[i][i]);
                    for (int l = i; l < 2 * n; l++)
                    {
                        ushort result2 = (ushort)(A[j - 1][l] ^ GFArithmetics.Multiply(mul, A[i][l]));
                        A[j - 1][l] = result2;
                    }
                }
            }

            for (int i = 0; i < n; i++)
            {
                ushort tmp = A[i][i];
                for (int j = i; j < 2 * n; j++)
                {
                    ushort result2 = GFArithmetics.Divide(A[i][j], tmp);
                    A[i][j] = result2;
                }
            }

            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                    result[i][j] = A[i][j + n];

            return result;
        }

        private static void GFGaussianElimination(ushort[][] matrix, int srcRow, int dstRow, ushort multiplier)
        {
            for (int i = 0; i < matrix[0].Length; i++)
            {
                if (matrix[srcRow][i] != 0 && multiplier != 0)
                    matrix[dstRow][i] = (ushort)(matrix[dstRow][i] ^ GFArithmetics.Multiply(matrix[srcRow][i], multiplier));
            }
        }

        private static void GFNormalizeRow(ushort[][] matrix, int row, ushort multiplier)
        {
            for (int i = 0; i < matrix[0].Length; i++)
            {
                if (matrix[row][i] != 0)
                    matrix[row][i] = GFArithmetics.Multiply(matrix[row][i], multiplier);
            }
        }

        private static void GFSwapRows(ushort[][] matrix, int i, int j)
        {
            ushort[] row = matrix[i];
            matrix[i] = matrix[j];
            matrix[j] = row;
        }

        public static void GaussJordanElimination(ushort[][] matrix)
        {
            int rows = matrix.Length;
            int columns = matrix[0].Length;

            for (int i = 0; i < rows; i++)
            {
                if (matrix[i][i] == 0)
                {
                    bool swapped = false;
                    for (int j = i + 1; j < rows && !swapped; j++)
                        if (matrix[j][i] != 0)
                        {
                            swapped = true;
                            GFSwapRows(matrix, i, j);
                        }

                    if (!swapped) throw new InvalidOperationException("The partial matrix has a zero column!");
                }

                GFNormalizeRow(matrix, i, GFArithmetics.Divide(1, matrix[i][i]));

                for (int j = 0; j < rows; j++)
                    if (i != j)
                    {
                        ushort multiplier = matrix[j][i];
                        GFGaussianElimination(matrix, i, j, multiplier);
                    }
            }
        }

        public static ushort[][] GetInverseMatrixByGaussJordanElimination(ushort[][] matrix)
        {
            ushort[][] partialMatrix = new ushort[matrix.Length][];

            for (int d1 = 0; d1 < matrix.Length; d1++)
            {
                partialMatrix[d1] = new ushort[2 * matrix[0].Length];
                for (int d2 = 0; d2 < matrix[0].Length; d2++)
                    partialMatrix[d1][d2] = matrix[d1][d2];
            }

            for (int d1 = 0; d1 < matrix.Length; d1++)
                for (int d2 = 0; d2 < matrix[0].Length; d2++)
                {
                    if (d1 == d2) partialMatrix[d1][matrix[0].Length + d2] = 1;
                    else partialMatrix[d1][matrix[0].Length + d2] = 0;
                }

            Matrix.GaussJordanElimination(partialMatrix);

            ushort[][] result = new ushort[matrix.Length][];
            for (int d1 = 0; d1 < result.Length; d1++)
            {
                result[d1] = new ushort[matrix[0].Length];
                for (int d2 = 0; d2 < result[d1].Length; d2++)
                    result[d1][d2] = partialMatrix[d1][matrix[0].Length + d2];
            }

            return result;
        }

    }
}
