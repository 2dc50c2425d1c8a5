// Stand-in for the Unity engine: Matrix4x4 (column-major, column vectors) computes for real.
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	[Serializable]
	[StructLayout(LayoutKind.Sequential)]
	public struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		// Declared column by column, so that the flat index is row + column * 4.
		public float m00;
		public float m10;
		public float m20;
		public float m30;
		public float m01;
		public float m11;
		public float m21;
		public float m31;
		public float m02;
		public float m12;
		public float m22;
		public float m32;
		public float m03;
		public float m13;
		public float m23;
		public float m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
		{
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		public unsafe float this[int index]
		{
			get
			{
				if (index < 0 || index > 15)
				{
					throw new IndexOutOfRangeException("Invalid matrix index!");
				}
				fixed (float* p = &m00)
				{
					return p[index];
				}
			}
			set
			{
				if (index < 0 || index > 15)
				{
					throw new IndexOutOfRangeException("Invalid matrix index!");
				}
				fixed (float* p = &m00)
				{
					p[index] = value;
				}
			}
		}

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = 1f;
				m.m11 = 1f;
				m.m22 = 1f;
				m.m33 = 1f;
				return m;
			}
		}

		public bool isIdentity { get { return this == identity; } }

		public Vector4 GetColumn(int index)
		{
			return new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);
		}

		public Vector4 GetRow(int index)
		{
			return new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);
		}

		public void SetColumn(int index, Vector4 column)
		{
			this[0, index] = column.x;
			this[1, index] = column.y;
			this[2, index] = column.z;
			this[3, index] = column.w;
		}

		public void SetRow(int index, Vector4 row)
		{
			this[index, 0] = row.x;
			this[index, 1] = row.y;
			this[index, 2] = row.z;
			this[index, 3] = row.w;
		}

		public Vector3 GetPosition()
		{
			return new Vector3(m03, m13, m23);
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = new Vector3(((Vector3)GetColumn(0)).magnitude, ((Vector3)GetColumn(1)).magnitude, ((Vector3)GetColumn(2)).magnitude);
				if (determinant < 0f)
				{
					s.x = -s.x;
				}
				return s;
			}
		}

		public Quaternion rotation
		{
			get
			{
				Vector3 s = lossyScale;
				Vector3 right = (Vector3)GetColumn(0) / (s.x == 0f ? 1f : s.x);
				Vector3 up = (Vector3)GetColumn(1) / (s.y == 0f ? 1f : s.y);
				Vector3 forward = (Vector3)GetColumn(2) / (s.z == 0f ? 1f : s.z);
				return Quaternion.FromMatrixColumns(right, up, forward);
			}
		}

		public static Matrix4x4 Translate(Vector3 vector)
		{
			Matrix4x4 m = identity;
			m.m03 = vector.x;
			m.m13 = vector.y;
			m.m23 = vector.z;
			return m;
		}

		public static Matrix4x4 Scale(Vector3 vector)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = vector.x;
			m.m11 = vector.y;
			m.m22 = vector.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 Rotate(Quaternion q)
		{
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
			float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = 1f - (yy + zz); m.m01 = xy - wz; m.m02 = xz + wy;
			m.m10 = xy + wz; m.m11 = 1f - (xx + zz); m.m12 = yz - wx;
			m.m20 = xz - wy; m.m21 = yz + wx; m.m22 = 1f - (xx + yy);
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 m = Rotate(q);
			m.m00 *= s.x; m.m10 *= s.x; m.m20 *= s.x;
			m.m01 *= s.y; m.m11 *= s.y; m.m21 *= s.y;
			m.m02 *= s.z; m.m12 *= s.z; m.m22 *= s.z;
			m.m03 = pos.x;
			m.m13 = pos.y;
			m.m23 = pos.z;
			return m;
		}

		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			this = TRS(pos, q, s);
		}

		public bool ValidTRS()
		{
			return m30 == 0f && m31 == 0f && m32 == 0f && m33 == 1f && Math.Abs(determinant) > 1E-12f;
		}

		public Matrix4x4 transpose { get { return Transpose(this); } }

		public static Matrix4x4 Transpose(Matrix4x4 m)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int row = 0; row < 4; row++)
			{
				for (int col = 0; col < 4; col++)
				{
					r[row, col] = m[col, row];
				}
			}
			return r;
		}

		public float determinant { get { return Determinant(this); } }

		public static float Determinant(Matrix4x4 m)
		{
			double[] c = Cofactors(m);
			return (float)(m.m00 * c[0] + m.m01 * c[1] + m.m02 * c[2] + m.m03 * c[3]);
		}

		// Adjugate (transposed cofactors), flat column-major like the matrix: adj[row + col * 4].
		private static double[] Cofactors(Matrix4x4 m)
		{
			double a00 = m.m00, a01 = m.m01, a02 = m.m02, a03 = m.m03;
			double a10 = m.m10, a11 = m.m11, a12 = m.m12, a13 = m.m13;
			double a20 = m.m20, a21 = m.m21, a22 = m.m22, a23 = m.m23;
			double a30 = m.m30, a31 = m.m31, a32 = m.m32, a33 = m.m33;
			double b00 = a00 * a11 - a01 * a10;
			double b01 = a00 * a12 - a02 * a10;
			double b02 = a00 * a13 - a03 * a10;
			double b03 = a01 * a12 - a02 * a11;
			double b04 = a01 * a13 - a03 * a11;
			double b05 = a02 * a13 - a03 * a12;
			double b06 = a20 * a31 - a21 * a30;
			double b07 = a20 * a32 - a22 * a30;
			double b08 = a20 * a33 - a23 * a30;
			double b09 = a21 * a32 - a22 * a31;
			double b10 = a21 * a33 - a23 * a31;
			double b11 = a22 * a33 - a23 * a32;
			double[] adj = new double[16];
			adj[0 + 0 * 4] = a11 * b11 - a12 * b10 + a13 * b09;
			adj[0 + 1 * 4] = -a01 * b11 + a02 * b10 - a03 * b09;
			adj[0 + 2 * 4] = a31 * b05 - a32 * b04 + a33 * b03;
			adj[0 + 3 * 4] = -a21 * b05 + a22 * b04 - a23 * b03;
			adj[1 + 0 * 4] = -a10 * b11 + a12 * b08 - a13 * b07;
			adj[1 + 1 * 4] = a00 * b11 - a02 * b08 + a03 * b07;
			adj[1 + 2 * 4] = -a30 * b05 + a32 * b02 - a33 * b01;
			adj[1 + 3 * 4] = a20 * b05 - a22 * b02 + a23 * b01;
			adj[2 + 0 * 4] = a10 * b10 - a11 * b08 + a13 * b06;
			adj[2 + 1 * 4] = -a00 * b10 + a01 * b08 - a03 * b06;
			adj[2 + 2 * 4] = a30 * b04 - a31 * b02 + a33 * b00;
			adj[2 + 3 * 4] = -a20 * b04 + a21 * b02 - a23 * b00;
			adj[3 + 0 * 4] = -a10 * b09 + a11 * b07 - a12 * b06;
			adj[3 + 1 * 4] = a00 * b09 - a01 * b07 + a02 * b06;
			adj[3 + 2 * 4] = -a30 * b03 + a31 * b01 - a32 * b00;
			adj[3 + 3 * 4] = a20 * b03 - a21 * b01 + a22 * b00;
			return adj;
		}

		public Matrix4x4 inverse { get { return Inverse(this); } }

		/// <summary>The inverse; the zero matrix when the matrix cannot be inverted.</summary>
		public static Matrix4x4 Inverse(Matrix4x4 m)
		{
			double[] adj = Cofactors(m);
			double det = m.m00 * adj[0] + m.m01 * adj[1] + m.m02 * adj[2] + m.m03 * adj[3];
			if (Math.Abs(det) < 1E-30)
			{
				return zero;
			}
			Matrix4x4 r = new Matrix4x4();
			for (int i = 0; i < 16; i++)
			{
				r[i] = (float)(adj[i] / det);
			}
			return r;
		}

		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = identity;
			m.m00 = 2f / (right - left);
			m.m11 = 2f / (top - bottom);
			m.m22 = -2f / (zFar - zNear);
			m.m03 = -(right + left) / (right - left);
			m.m13 = -(top + bottom) / (top - bottom);
			m.m23 = -(zFar + zNear) / (zFar - zNear);
			return m;
		}

		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad / 2f);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect;
			m.m11 = f;
			m.m22 = -(zFar + zNear) / (zFar - zNear);
			m.m23 = -2f * zFar * zNear / (zFar - zNear);
			m.m32 = -1f;
			return m;
		}

		public static Matrix4x4 LookAt(Vector3 from, Vector3 to, Vector3 up)
		{
			return TRS(from, Quaternion.LookRotation(to - from, up), Vector3.one);
		}

		public Vector3 MultiplyPoint(Vector3 point)
		{
			float x = m00 * point.x + m01 * point.y + m02 * point.z + m03;
			float y = m10 * point.x + m11 * point.y + m12 * point.z + m13;
			float z = m20 * point.x + m21 * point.y + m22 * point.z + m23;
			float w = m30 * point.x + m31 * point.y + m32 * point.z + m33;
			w = 1f / w;
			return new Vector3(x * w, y * w, z * w);
		}

		public Vector3 MultiplyPoint3x4(Vector3 point)
		{
			return new Vector3(
				m00 * point.x + m01 * point.y + m02 * point.z + m03,
				m10 * point.x + m11 * point.y + m12 * point.z + m13,
				m20 * point.x + m21 * point.y + m22 * point.z + m23);
		}

		public Vector3 MultiplyVector(Vector3 vector)
		{
			return new Vector3(
				m00 * vector.x + m01 * vector.y + m02 * vector.z,
				m10 * vector.x + m11 * vector.y + m12 * vector.z,
				m20 * vector.x + m21 * vector.y + m22 * vector.z);
		}

		public Plane TransformPlane(Plane plane)
		{
			Matrix4x4 it = inverse.transpose;
			Vector4 p = it * new Vector4(plane.normal.x, plane.normal.y, plane.normal.z, plane.distance);
			Vector3 n = new Vector3(p.x, p.y, p.z);
			float len = n.magnitude;
			return new Plane(n / len, p.w / len);
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int row = 0; row < 4; row++)
			{
				for (int col = 0; col < 4; col++)
				{
					r[row, col] = lhs[row, 0] * rhs[0, col] + lhs[row, 1] * rhs[1, col] + lhs[row, 2] * rhs[2, col] + lhs[row, 3] * rhs[3, col];
				}
			}
			return r;
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector)
		{
			return new Vector4(
				lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w,
				lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w,
				lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w,
				lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w);
		}

		public static bool operator ==(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			return lhs.GetColumn(0) == rhs.GetColumn(0) && lhs.GetColumn(1) == rhs.GetColumn(1) && lhs.GetColumn(2) == rhs.GetColumn(2) && lhs.GetColumn(3) == rhs.GetColumn(3);
		}

		public static bool operator !=(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			return !(lhs == rhs);
		}

		public bool Equals(Matrix4x4 other)
		{
			for (int i = 0; i < 16; i++)
			{
				if (!this[i].Equals(other[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override bool Equals(object other)
		{
			return other is Matrix4x4 m && Equals(m);
		}

		public override int GetHashCode()
		{
			return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
		}

		public override string ToString()
		{
			IFormatProvider p = CultureInfo.InvariantCulture.NumberFormat;
			string s = "";
			for (int row = 0; row < 4; row++)
			{
				s += this[row, 0].ToString("F5", p) + "\t" + this[row, 1].ToString("F5", p) + "\t" + this[row, 2].ToString("F5", p) + "\t" + this[row, 3].ToString("F5", p) + "\n";
			}
			return s;
		}
	}
}
