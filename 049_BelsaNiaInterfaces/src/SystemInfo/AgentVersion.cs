/*
 * Represents a five-part version number (major, minor, micro, production build, development build)
 * whose setters keep each part in range, so every instance, whether built directly or by Parse,
 * holds valid parts. Equality, hashing, CompareTo and the comparison operators all weigh the parts
 * in that order, and ToString and Parse share the dotted text form. Subtraction works on the first
 * three parts only, packed into one decimal number, and leaves both build parts of the result at
 * zero.
 */
using System;

namespace BelsaNia.Interfaces.SystemInfo
{
    public class AgentVersion : IComparable, IComparable<AgentVersion>, IEquatable<AgentVersion>
    {
        private int _major;
        private int _minor;
        private int _micro;
        private int _prodBuild;
        private int _devBuild;

        public AgentVersion(int major = 1, int minor = 0, int micro = 0, int prodBuild = 0, int devBuild = 0)
        {
            Major = major;
            Minor = minor;
            Micro = micro;
            ProdBuild = prodBuild;
            DevBuild = devBuild;
        }

        public int Major
        {
            get => _major;
            set
            {
                // Major starts at 1, which is why the subtraction operator refuses results below
                // 1.0.0.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                _major = value;
            }
        }

        public int Minor
        {
            get => _minor;
            set
            {
                // Minor is a single decimal digit; the subtraction operator relies on this to pack
                // major, minor and micro into one number.
                if (value < 0 || value > 9)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                _minor = value;
            }
        }

        public int Micro
        {
            get => _micro;

            set
            {
                // Micro has the same single-digit limit as Minor, for the same packing.
                if (value < 0 || value > 9)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                _micro = value;
            }
        }

        public int ProdBuild
        {
            get => _prodBuild;
            set
            {
                // The build counters have a floor of zero and no upper bound.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                _prodBuild = value;
            }
        }

        public int DevBuild
        {
            get => _devBuild;
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(value));
                }

                _devBuild = value;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AgentVersion);
        }

        public bool Equals(AgentVersion version)
        {
            return ReferenceEquals(version, this) || (!(version is null) &&
                                       Major == version.Major &&
                                       Minor == version.Minor &&
                                       Micro == version.Micro &&
                                       ProdBuild == version.ProdBuild &&
                                       DevBuild == version.DevBuild);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Major, Minor, Micro, ProdBuild, DevBuild);
        }

        public int CompareTo(object version)
        {
            // A null ranks below any version, while an object of another type throws
            // ArgumentException instead of comparing.
            if (version == null)
            {
                return 1;
            }
            else
            {
                if (version is AgentVersion targetVersion)
                {
                    return CompareTo(targetVersion);
                }
                else
                {
                    throw new ArgumentException();
                }
            }
        }

        public int CompareTo(AgentVersion value)
        {
            if (!ReferenceEquals(value, this))
            {
                if (value is null)
                {
                    return 1;
                }

                if (Major == value.Major)
                {
                    if (Minor == value.Minor)
                    {
                        if (Micro == value.Micro)
                        {
                            if (ProdBuild == value.ProdBuild)
                            {
                                if (DevBuild == value.DevBuild)
                                {
                                    return 0;
                                }

                                return DevBuild > value.DevBuild ? 1 : -1;
                            }

                            return ProdBuild > value.ProdBuild ? 1 : -1;
                        }

                        return Micro > value.Micro ? 1 : -1;
                    }

                    return Minor > value.Minor ? 1 : -1;
                }

                return Major > value.Major ? 1 : -1;
            }

            return 0;
        }

        public override string ToString()
        {
            string version = $"{Major}.{Minor}.{Micro}.{ProdBuild}";
            if (DevBuild > 0)
            {
                version += $"-{DevBuild}";
            }

            return version;
        }
        
        public static AgentVersion Parse(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                throw new ArgumentNullException(nameof(version));
            }

            string[] arrVersion = version.Split(new []{'.', '-'});

            if (arrVersion.Length < 3 || arrVersion.Length > 5)
            {
                throw new ArgumentException("Передана строка некорректного формата");
            }

            // int.Parse throws on non-numeric parts, and the constructor then throws for
            // out-of-range values such as the minor part of 1.10.0.
            int major = int.Parse(arrVersion[0]);
            int minor = int.Parse(arrVersion[1]);
            int micro = int.Parse(arrVersion[2]);
            int prodBuild = 0;
            int devBuild = 0;

            if (arrVersion.Length > 3)
            {
                prodBuild = int.Parse(arrVersion[3]);
            }
            
            if (arrVersion.Length > 4)
            {
                devBuild = int.Parse(arrVersion[4]);
            }

            return new AgentVersion(major, minor, micro, prodBuild, devBuild);
        }
        
        public static bool operator ==(AgentVersion v1, AgentVersion v2)
        {
            // Testing v2 for null first lets v2.Equals handle a null v1, so two nulls compare
            // equal and a single null compares unequal.
            if (v2 is null)
            {
                return v1 is null;
            }

            return v2.Equals(v1);
        }

        public static bool operator !=(AgentVersion v1, AgentVersion v2)
        {
            return !(v1 == v2);
        }

        public static bool operator >(AgentVersion v1, AgentVersion v2)
        {
            // The greater-than operators swap their operands and reuse < and <=, so all null
            // handling lives in those two.
            return v2 < v1;
        }

        public static bool operator >=(AgentVersion v1, AgentVersion v2)
        {
            return v2 <= v1;
        }

        public static bool operator <(AgentVersion v1, AgentVersion v2)
        {
            // A null left operand is below any non-null version but not below another null.
            if (v1 is null)
            {
                return !(v2 is null);
            }

            return v1.CompareTo(v2) < 0;
        }

        public static bool operator <=(AgentVersion v1, AgentVersion v2)
        {
            // A null left operand counts as at or below everything, including another null.
            if (v1 is null)
            {
                return true;
            }

            return v1.CompareTo(v2) <= 0;
        }
        
        public static AgentVersion operator -(AgentVersion version, int valueInMicro)
        {
            if (valueInMicro < 0)
            {
                throw new ArgumentException($"Вычитаемое значение выходит за пределы допустимых значений! Используемое значение: {valueInMicro}");
            }
            
            // Packs major, minor and micro as decimal digits, which works only because minor and
            // micro are single digits: 2.3.4 becomes 234.
            int currentFullVersion = Convert.ToInt32($"{version.Major}{version.Minor}{version.Micro}");
            int newFullVersion = currentFullVersion - valueInMicro;

            // Below 100 the major part would be 0, which the Major setter forbids; for example,
            // 1.0.5 minus 6 gives 99 and throws.
            if (newFullVersion < 100)
            {
                throw new ArgumentException($"Вычитаемое значение не может быть больше текущей версии! Используемое значение: {valueInMicro}");
            }

            string strNewFullVersion = newFullVersion.ToString();
            // The last two digits become minor and micro and the rest becomes major, so borrows
            // carry across parts: 2.0.0 minus 1 gives 199, that is 1.9.9, and 12.3.4 minus 5 gives
            // 1229, that is 12.2.9.
            return new AgentVersion(
                Convert.ToInt32(strNewFullVersion[..^2]), 
                Convert.ToInt32(strNewFullVersion[^2].ToString()),
                Convert.ToInt32(strNewFullVersion[^1].ToString()));
        }
    }
}
