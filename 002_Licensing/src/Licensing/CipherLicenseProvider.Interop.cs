using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace Licensing
{
	internal partial class CipherLicenseProvider : LicenseProvider
	{
		private partial class ModularArithmetic
		{
			private sealed partial class ModularInverter
			{
				public static uint ModInverse(CipherLicenseProvider.ModularArithmetic e, uint p)
				{
					uint modulus = p;
					uint remainder = e % p;
					uint lower = 0u;
					uint upper = 1u;
					while (remainder != 0u)
					{
						if (remainder == 1u)
						{
							return upper;
						}
						lower += modulus / remainder * upper;
						modulus %= remainder;
						if (modulus == 0u)
						{
							break;
						}
						if (modulus == 1u)
						{
							return p - lower;
						}
						upper += remainder / modulus * lower;
						remainder %= modulus;
					}
					return 0u;
				}

				public static CipherLicenseProvider.ModularArithmetic ContinuedFractionSolve(CipherLicenseProvider.ModularArithmetic e, CipherLicenseProvider.ModularArithmetic p)
				{
					if (p.DataLength == 1u)
					{
						return (CipherLicenseProvider.ModularArithmetic)ModInverse(e, p.Data[0]);
					}
					CipherLicenseProvider.ModularArithmetic[] partials = new CipherLicenseProvider.ModularArithmetic[] { (CipherLicenseProvider.ModularArithmetic)0, (CipherLicenseProvider.ModularArithmetic)1 };
					CipherLicenseProvider.ModularArithmetic[] quotients = new CipherLicenseProvider.ModularArithmetic[2];
					CipherLicenseProvider.ModularArithmetic[] remainders = new CipherLicenseProvider.ModularArithmetic[] { (CipherLicenseProvider.ModularArithmetic)0, (CipherLicenseProvider.ModularArithmetic)0 };
					int step = 0;
					CipherLicenseProvider.ModularArithmetic dividend = p;
					CipherLicenseProvider.ModularArithmetic divisor = e;
					CipherLicenseProvider.ModularArithmetic.ModularReducer reducer = new CipherLicenseProvider.ModularArithmetic.ModularReducer(p);
					while (divisor != 0u)
					{
						if (step > 1)
						{
							CipherLicenseProvider.ModularArithmetic next = reducer.ReduceDifference(partials[0], partials[1] * quotients[0]);
							partials[0] = partials[1];
							partials[1] = next;
						}
						CipherLicenseProvider.ModularArithmetic[] division = DivideAndRemainder(dividend, divisor);
						quotients[0] = quotients[1];
						quotients[1] = division[0];
						remainders[0] = remainders[1];
						remainders[1] = division[1];
						dividend = divisor;
						divisor = division[1];
						step++;
					}
					if (remainders[0] != 1u)
					{
						throw new ArithmeticException(Loader.PayloadLoader.ReadDataString(12864));
					}
					return reducer.ReduceDifference(partials[0], partials[1] * quotients[0]);
				}

				public ModularInverter()
				{
					Internal.Bootstrap.StartupHelper.Initialize();
				}
			}
		}

		internal struct NativeLicenseInfo
		{
			public nint Handle;
			public CipherLicenseProvider.NativeNameBuffer PrimaryName;
			public CipherLicenseProvider.NativeNameBuffer SecondaryName;
			public int Flags;
		}

		private delegate License LicenseCreatorHandler(LicenseContext context, Type type, object instance, bool allowExceptions);

		internal struct NativeNameBuffer
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public string Value;
		}

		[GeneratedCode("wsdl", "2.0.50727.42")]
		internal delegate void LicenseEventHandler(object sender, CipherLicenseProvider.LicenseEventArgs e);

		internal struct NativeProcessEntry
		{
			public nint Owner;
			public int Usage;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string ExeFile;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
			public string Description;
			public uint ThreadCount;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
			public byte[] Reserved;
			public int PriorityClass;
			public uint ParentId;
			public uint Tag;
			public nint Address;
			public CipherLicenseProvider.NativeLicenseInfo FirstRange;
			public CipherLicenseProvider.NativeLicenseInfo SecondRange;
			public CipherLicenseProvider.NativeLicenseInfo ThirdRange;
			public bool IsActive;
			public CipherLicenseProvider.NativeLicenseInfo FourthRange;
			public CipherLicenseProvider.NativeLicenseInfo FifthRange;
			public int Width;
			public int Height;
		}
	}
}

namespace Metadata2
{
	[ComVisible(true)]
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple=true, Inherited=false)]
	internal sealed class MarkerAttribute : Attribute
	{
		private bool enabled;
		private bool active;
		private bool verified;

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		public bool Active
		{
			get
			{
				return active;
			}
			set
			{
				active = value;
			}
		}

		public bool Verified
		{
			get
			{
				return verified;
			}
			set
			{
				verified = value;
			}
		}

		public MarkerAttribute()
		{
			Internal.Bootstrap.StartupHelper.Initialize();
			enabled = true;
			active = true;
			verified = true;
		}
	}
}
