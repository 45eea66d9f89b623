#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace ShrimpNG.Core.V1 {

  /// <summary>Holder for reflection information generated from core.proto</summary>
  public static partial class CoreReflection {

    #region Descriptor
    /// <summary>File descriptor for core.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the value built by the static constructor. Because the class has an explicit
      // static constructor, the first read of this property runs that constructor, so callers
      // never see null unless construction itself failed. In that case the runtime throws
      // TypeInitializationException here and on every later access to the class.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once, at the end of the static constructor, and never written anywhere else
    /// in this class. Every read of Descriptor shares this one instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The CLR runs this type initializer once per application domain, before the first access to
    /// any static member of CoreReflection. All descriptor construction therefore happens lazily
    /// and only once, even when several threads touch the class at the same time. An exception
    /// thrown inside is cached by the runtime. The class then stays unusable for the rest of the
    /// process, and nothing here retries.
    /// </summary>
    static CoreReflection() {
      // The Concat pieces are only line-length splits of one Base64 text, so they must stay in
      // this order and be joined with no separators. The decoded bytes are a serialized schema
      // description, not text, and cannot be edited piecemeal. Changing, removing or reordering
      // any piece corrupts them. A stray non-Base64 character or a wrong length makes
      // FromBase64String throw FormatException, which surfaces as a type initialization failure.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cgpjb3JlLnByb3RvEgtzaHJpbXBuZy52MSIUChJHZXRTZXR0aW5nc1JlcXVl",
            "c3QiPQoSU2V0U2V0dGluZ3NSZXF1ZXN0EicKCHNldHRpbmdzGAEgASgLMhUu",
            "c2hyaW1wbmcudjEuU2V0dGluZ3MijQIKCFNldHRpbmdzEjwKE3N1YnNjcmlw",
            "dGlvbl91cGRhdGUYASABKA4yHy5zaHJpbXBuZy52MS5TdWJzY3JpcHRpb25V",
            "cGRhdGUSHwoEbW9kZRgCIAEoDjIRLnNocmltcG5nLnYxLk1vZGUSFgoJc2Vu",
            "ZF9od2lkGAMgASgISACIAQESGAoLY3VzdG9tX2h3aWQYBCABKAlIAYgBARIM",
            "CgRod2lkGAUgASgJEhYKDmF1dG9tYXRpY19od2lkGAYgASgJEiwKC2NvcmVf",
            "ZW5naW5lGAcgASgOMhcuc2hyaW1wbmcudjEuQ29yZUVuZ2luZUIMCgpfc2Vu",
            "ZF9od2lkQg4KDF9jdXN0b21faHdpZCIUChJHZXRHZW9GaWxlc1JlcXVlc3Qi",
            "aQoIR2VvRmlsZXMSEwoLYXV0b191cGRhdGUYASABKAgSDgoGc291cmNlGAIg",
            "ASgJEg8KB3NvdXJjZXMYAyADKAkSFQoNdXBkYXRlZF9hdF9tcxgEIAEoAxIQ",
            "Cgh1cGRhdGluZxgFIAEoCCJeChJTZXRHZW9GaWxlc1JlcXVlc3QSGAoLYXV0",
            "b191cGRhdGUYASABKAhIAIgBARITCgZzb3VyY2UYAiABKAlIAYgBAUIOCgxf",
            "YXV0b191cGRhdGVCCQoHX3NvdXJjZSIXChVVcGRhdGVHZW9GaWxlc1JlcXVl",
            "c3QiawoWVXBkYXRlR2VvRmlsZXNSZXNwb25zZRIrCgdyZXN1bHRzGAEgAygL",
            "Mhouc2hyaW1wbmcudjEuR2VvRmlsZVJlc3VsdBIkCgVzdGF0ZRgCIAEoCzIV",
            "LnNocmltcG5nLnYxLkdlb0ZpbGVzImIKDUdlb0ZpbGVSZXN1bHQSDAoEbmFt",
            "ZRgBIAEoCRIsCgdvdXRjb21lGAIgASgOMhsuc2hyaW1wbmcudjEuR2VvRmls",
            "ZU91dGNvbWUSFQoNbWlzc2luZ19jb2RlcxgDIAMoCSIQCg5HZXRJbmZvUmVx",
            "dWVzdCJgCgRJbmZvEhQKDGNvcmVfdmVyc2lvbhgBIAEoCRIUCgx4cmF5X3Zl",
            "cnNpb24YAiABKAkSFQoNcnluZXRfdmVyc2lvbhgDIAEoCRIVCg1yeW5ldF9w",
            "cmVzZW50GAQgASgIIhMKEVdhdGNoU3RhdGVSZXF1ZXN0IrMDCgVTdGF0ZRIj",
            "CgZzdGF0dXMYASABKA4yEy5zaHJpbXBuZy52MS5TdGF0dXMSHwoEbW9kZRgC",
            "IAEoDjIRLnNocmltcG5nLnYxLk1vZGUSEQoJc2VydmVyX2lkGAMgASgJEhMK",
            "C3NlcnZlcl9uYW1lGAQgASgJEhIKCnByb3h5X2hvc3QYBSABKAkSEgoKcHJv",
            "eHlfcG9ydBgGIAEoDRIXCg9jb25uZWN0ZWRfYXRfbXMYByABKAMSDQoFZXJy",
            "b3IYCCABKAkSGgoSc2VsZWN0ZWRfc2VydmVyX2lkGAkgASgJEhQKDGRhdGFf",
            "dmVyc2lvbhgKIAEoBBIsCgtjb3JlX2VuZ2luZRgLIAEoDjIXLnNocmltcG5n",
            "LnYxLkNvcmVFbmdpbmUSFgoOY2hhaW5fZW50cnlfaWQYDCABKAkSGAoQY2hh",
            "aW5fZW50cnlfbmFtZRgNIAEoCRIRCgljaGFpbl92aWEYDiABKAkSKgoKY2hh",
            "aW5fc2tpcBgPIAEoDjIWLnNocmltcG5nLnYxLkNoYWluU2tpcBIbChNjaGFp",
            "bl9za2lwX3Byb3RvY29sGBAgASgJIswCCgxTdWJzY3JpcHRpb24SCgoCaWQY",
            "ASABKAkSCwoDdXJsGAIgASgJEgwKBG5hbWUYAyABKAkSFQoNdXBkYXRlZF9h",
            "dF9tcxgEIAEoAxISCgpsYXN0X2Vycm9yGAUgASgJEhQKDHNlcnZlcl9jb3Vu",
            "dBgGIAEoBRIOCgZ1cGxvYWQYByABKAMSEAoIZG93bmxvYWQYCCABKAMSDQoF",
            "dG90YWwYCSABKAMSFAoMZXhwaXJlX2F0X21zGAogASgDEh8KF3VwZGF0ZV9p",
            "bnRlcnZhbF9taW51dGVzGAsgASgFEhMKC3N1cHBvcnRfdXJsGAwgASgJEhQK",
            "DHdlYl9wYWdlX3VybBgNIAEoCRIQCghhbm5vdW5jZRgOIAEoCRIvCgxsYXN0",
            "X2ZhaWx1cmUYDyABKAsyGS5zaHJpbXBuZy52MS5GZXRjaEZhaWx1cmUiTQoM",
            "RmV0Y2hGYWlsdXJlEigKBnJlYXNvbhgBIAEoDjIYLnNocmltcG5nLnYxLkZl",
            "dGNoUmVhc29uEhMKC2h0dHBfc3RhdHVzGAIgASgFIhoKGExpc3RTdWJzY3Jp",
            "cHRpb25zUmVxdWVzdCJNChlMaXN0U3Vic2NyaXB0aW9uc1Jlc3BvbnNlEjAK",
            "DXN1YnNjcmlwdGlvbnMYASADKAsyGS5zaHJpbXBuZy52MS5TdWJzY3JpcHRp",
            "b24iJQoWQWRkU3Vic2NyaXB0aW9uUmVxdWVzdBILCgN1cmwYASABKAkiJwoZ",
            "VXBkYXRlU3Vic2NyaXB0aW9uUmVxdWVzdBIKCgJpZBgBIAEoCSInChlSZW1v",
            "dmVTdWJzY3JpcHRpb25SZXF1ZXN0EgoKAmlkGAEgASgJIhwKGlJlbW92ZVN1",
            "YnNjcmlwdGlvblJlc3BvbnNlIh0KDUltcG9ydFJlcXVlc3QSDAoEdGV4dBgB",
            "IAEoCSKWAQoOSW1wb3J0UmVzcG9uc2USJAoHc2VydmVycxgBIAMoCzITLnNo",
            "cmltcG5nLnYxLlNlcnZlchIwCg1zdWJzY3JpcHRpb25zGAIgAygLMhkuc2hy",
            "aW1wbmcudjEuU3Vic2NyaXB0aW9uEiwKCGZhaWx1cmVzGAMgAygLMhouc2hy",
            "aW1wbmcudjEuSW1wb3J0RmFpbHVyZSJnCg1JbXBvcnRGYWlsdXJlEgsKA3Vy",
            "bBgBIAEoCRIMCgRjb2RlGAIgASgFEg8KB21lc3NhZ2UYAyABKAkSKgoHZmFp",
            "bHVyZRgEIAEoCzIZLnNocmltcG5nLnYxLkZldGNoRmFpbHVyZSKCAgoGU2Vy",
            "dmVyEgoKAmlkGAEgASgJEhcKD3N1YnNjcmlwdGlvbl9pZBgCIAEoCRIMCgRu",
            "YW1lGAMgASgJEhAKCHByb3RvY29sGAQgASgJEhEKCXRyYW5zcG9ydBgFIAEo",
            "CRIQCghzZWN1cml0eRgGIAEoCRIQCghiYWxhbmNlchgHIAEoCBITCgtmdWxs",
            "X2NvbmZpZxgIIAEoCBIaChJzZXJ2ZXJfZGVzY3JpcHRpb24YCSABKAkSFwoP",
            "Y2F0ZWdvcnlfaGVhZGVyGAogASgIEh0KFWNhdGVnb3J5X3NlcnZlcl9jb3Vu",
            "dBgLIAEoBRITCgt1bmNoYWluYWJsZRgMIAEoCCIUChJMaXN0U2VydmVyc1Jl",
            "cXVlc3QiVwoTTGlzdFNlcnZlcnNSZXNwb25zZRIkCgdzZXJ2ZXJzGAEgAygL",
            "MhMuc2hyaW1wbmcudjEuU2VydmVyEhoKEnNlbGVjdGVkX3NlcnZlcl9pZBgC",
            "IAEoCSIhChNTZWxlY3RTZXJ2ZXJSZXF1ZXN0EgoKAmlkGAEgASgJIhYKFFNl",
            "bGVjdFNlcnZlclJlc3BvbnNlIiMKFFJlbW92ZVNlcnZlcnNSZXF1ZXN0EgsK",
            "A2lkcxgBIAMoCSIXChVSZW1vdmVTZXJ2ZXJzUmVzcG9uc2UiKQoUU2V0Q2hh",
            "aW5FbnRyeVJlcXVlc3QSEQoJc2VydmVyX2lkGAEgASgJIhcKFVNldENoYWlu",
            "RW50cnlSZXNwb25zZSIxCg5Db25uZWN0UmVxdWVzdBIfCgRtb2RlGAEgASgO",
            "MhEuc2hyaW1wbmcudjEuTW9kZSITChFEaXNjb25uZWN0UmVxdWVzdCJUChJU",
            "ZXN0TGF0ZW5jeVJlcXVlc3QSEgoKc2VydmVyX2lkcxgBIAMoCRIqCgZtZXRo",
            "b2QYAiABKA4yGi5zaHJpbXBuZy52MS5MYXRlbmN5TWV0aG9kIkMKDUxhdGVu",
            "Y3lSZXN1bHQSEQoJc2VydmVyX2lkGAEgASgJEhAKCGRlbGF5X21zGAIgASgF",
            "Eg0KBWVycm9yGAMgASgJInYKB1JvdXRpbmcSIwoGcHJlc2V0GAEgASgOMhMu",
            "c2hyaW1wbmcudjEuUHJlc2V0Eg4KBmRpcmVjdBgCIAMoCRINCgVwcm94eRgD",
            "IAMoCRInCgVydWxlcxgEIAMoCzIYLnNocmltcG5nLnYxLlJvdXRpbmdSdWxl",
            "IrwBCgtSb3V0aW5nUnVsZRIKCgJpZBgBIAEoCRIMCgRuYW1lGAIgASgJEg8K",
            "B2VuYWJsZWQYAyABKAgSDwoHZW50cmllcxgEIAMoCRIMCgRwb3J0GAUgASgJ",
            "Eg8KB25ldHdvcmsYBiABKAkSEQoJcHJvdG9jb2xzGAcgAygJEicKBnRhcmdl",
            "dBgIIAEoCzIXLnNocmltcG5nLnYxLlJ1bGVUYXJnZXQSFgoOdGFyZ2V0X21p",
            "c3NpbmcYCSABKAgieAoKUnVsZVRhcmdldBIpCgRraW5kGAEgASgOMhsuc2hy",
            "aW1wbmcudjEuUnVsZVRhcmdldEtpbmQSEQoJc2VydmVyX2lkGAIgASgJEhcK",
            "D3N1YnNjcmlwdGlvbl9pZBgDIAEoCRITCgtzZXJ2ZXJfbmFtZRgEIAEoCSIT",
            "ChFHZXRSb3V0aW5nUmVxdWVzdCI6ChFTZXRSb3V0aW5nUmVxdWVzdBIlCgdy",
            "b3V0aW5nGAEgASgLMhQuc2hyaW1wbmcudjEuUm91dGluZyIXChVHZXRMb2dT",
            "ZXR0aW5nc1JlcXVlc3QibgoLTG9nU2V0dGluZ3MSDQoFbGV2ZWwYASABKAkS",
            "HAoUc2VydmljZV9sb2dfcmVhZGFibGUYAiABKAgSGAoQc2VydmljZV9sb2df",
            "cGF0aBgDIAEoCRIYChBzZXJ2aWNlX2xvZ19zaXplGAQgASgDIiMKElNldExv",
            "Z0xldmVsUmVxdWVzdBINCgVsZXZlbBgBIAEoCSIYChZMaXN0TG9nU2Vzc2lv",
            "bnNSZXF1ZXN0IkQKF0xpc3RMb2dTZXNzaW9uc1Jlc3BvbnNlEikKCHNlc3Np",
            "b25zGAEgAygLMhcuc2hyaW1wbmcudjEuTG9nU2Vzc2lvbiLzAQoKTG9nU2Vz",
            "c2lvbhIKCgJpZBgBIAEoCRIVCg1zdGFydGVkX2F0X21zGAIgASgDEhMKC2Vu",
            "ZGVkX2F0X21zGAMgASgDEg4KBmFjdGl2ZRgEIAEoCBIRCglzZXJ2ZXJfaWQY",
            "BSABKAkSEwoLc2VydmVyX25hbWUYBiABKAkSDwoHYWRkcmVzcxgHIAEoCRIX",
            "Cg9zdWJzY3JpcHRpb25faWQYCCABKAkSGQoRc3Vic2NyaXB0aW9uX25hbWUY",
            "CSABKAkSHwoEbW9kZRgKIAEoDjIRLnNocmltcG5nLnYxLk1vZGUSDwoHcmVj",
            "b3JkcxgLIAEoBSJQCg5SZWFkTG9nUmVxdWVzdBIUCgpzZXNzaW9uX2lkGAEg",
            "ASgJSAASEQoHc2VydmljZRgCIAEoCEgAEg4KBm9mZnNldBgDIAEoA0IFCgNs",
            "b2ciXwoPUmVhZExvZ1Jlc3BvbnNlEg0KBWxpbmVzGAEgAygJEgwKBG5leHQY",
            "AiABKAMSDAoEc2l6ZRgDIAEoAxIRCglyZXN0YXJ0ZWQYBCABKAgSDgoGYWN0",
            "aXZlGAUgASgIIj8KD0NsZWFyTG9nUmVxdWVzdBISCghzZXNzaW9ucxgBIAEo",
            "CEgAEhEKB3NlcnZpY2UYAiABKAhIAEIFCgNsb2ciEgoQQ2xlYXJMb2dSZXNw",
            "b25zZSpWCgpDb3JlRW5naW5lEhsKF0NPUkVfRU5HSU5FX1VOU1BFQ0lGSUVE",
            "EAASFQoRQ09SRV9FTkdJTkVfUllORVQQARIUChBDT1JFX0VOR0lORV9YUkFZ",
            "EAIqvgEKElN1YnNjcmlwdGlvblVwZGF0ZRIjCh9TVUJTQ1JJUFRJT05fVVBE",
            "QVRFX1VOU1BFQ0lGSUVEEAASHAoYU1VCU0NSSVBUSU9OX1VQREFURV9BVVRP",
            "EAESJgoiU1VCU0NSSVBUSU9OX1VQREFURV9FVkVSWV8xMl9IT1VSUxACEh0K",
            "GVNVQlNDUklQVElPTl9VUERBVEVfREFJTFkQAxIeChpTVUJTQ1JJUFRJT05f",
            "VVBEQVRFX01BTlVBTBAEKvQBCg5HZW9GaWxlT3V0Y29tZRIgChxHRU9fRklM",
            "RV9PVVRDT01FX1VOU1BFQ0lGSUVEEAASHAoYR0VPX0ZJTEVfT1VUQ09NRV9V",
            "UERBVEVEEAESHgoaR0VPX0ZJTEVfT1VUQ09NRV9VTkNIQU5HRUQQAhIgChxH",
            "RU9fRklMRV9PVVRDT01FX1VOUkVBQ0hBQkxFEAMSIQodR0VPX0ZJTEVfT1VU",
            "Q09NRV9OT1RfR0VPX0ZJTEUQBBIgChxHRU9fRklMRV9PVVRDT01FX0xBQ0tT",
            "X0NPREVTEAUSGwoXR0VPX0ZJTEVfT1VUQ09NRV9GQUlMRUQQBio6CgRNb2Rl",
            "EhQKEE1PREVfVU5TUEVDSUZJRUQQABIMCghNT0RFX1ZQThABEg4KCk1PREVf",
            "UFJPWFkQAiqAAQoGU3RhdHVzEhYKElNUQVRVU19VTlNQRUNJRklFRBAAEhcK",
            "E1NUQVRVU19ESVNDT05ORUNURUQQARIVChFTVEFUVVNfQ09OTkVDVElORxAC",
            "EhQKEFNUQVRVU19DT05ORUNURUQQAxIYChRTVEFUVVNfRElTQ09OTkVDVElO",
            "RxAEKrIBCglDaGFpblNraXASGgoWQ0hBSU5fU0tJUF9VTlNQRUNJRklFRBAA",
            "EhMKD0NIQUlOX1NLSVBfU0FNRRABEhwKGENIQUlOX1NLSVBfRVhJVF9QUk9U",
            "T0NPTBACEhwKGENIQUlOX1NLSVBfRVhJVF9OT19QUk9YWRADEh0KGUNIQUlO",
            "X1NLSVBfRU5UUllfTk9fUFJPWFkQBBIZChVDSEFJTl9TS0lQX0VOVFJZX0dP",
            "TkUQBSq6AwoLRmV0Y2hSZWFzb24SHAoYRkVUQ0hfUkVBU09OX1VOU1BFQ0lG",
            "SUVEEAASGAoURkVUQ0hfUkVBU09OX09GRkxJTkUQARIfChtGRVRDSF9SRUFT",
            "T05fSE9TVF9OT1RfRk9VTkQQAhIYChRGRVRDSF9SRUFTT05fUkVGVVNFRBAD",
            "EhwKGEZFVENIX1JFQVNPTl9VTlJFQUNIQUJMRRAEEhgKFEZFVENIX1JFQVNP",
            "Tl9USU1FT1VUEAUSIAocRkVUQ0hfUkVBU09OX0NPTk5FQ1RJT05fTE9TVBAG",
            "EhQKEEZFVENIX1JFQVNPTl9UTFMQBxIcChhGRVRDSF9SRUFTT05fQ0VSVElG",
            "SUNBVEUQCBIcChhGRVRDSF9SRUFTT05fSFRUUF9TVEFUVVMQCRIWChJGRVRD",
            "SF9SRUFTT05fRU1QVFkQChIaChZGRVRDSF9SRUFTT05fVE9PX0xBUkdFEAsS",
            "HQoZRkVUQ0hfUkVBU09OX0lOU0VDVVJFX1VSTBAMEhwKGEZFVENIX1JFQVNP",
            "Tl9JTlZBTElEX1VSTBANEhsKF0ZFVENIX1JFQVNPTl9OT19TRVJWRVJTEA4q",
            "eAoNTGF0ZW5jeU1ldGhvZBIeChpMQVRFTkNZX01FVEhPRF9VTlNQRUNJRklF",
            "RBAAEhcKE0xBVEVOQ1lfTUVUSE9EX0hUVFAQARIWChJMQVRFTkNZX01FVEhP",
            "RF9UQ1AQAhIWChJMQVRFTkNZX01FVEhPRF9UTFMQAyqHAQoGUHJlc2V0EhYK",
            "ElBSRVNFVF9VTlNQRUNJRklFRBAAEg4KClBSRVNFVF9BTEwQARIYChRQUkVT",
            "RVRfUlVTU0lBX0RJUkVDVBACEhwKGFBSRVNFVF9GT1JFSUdOX1ZJQV9QUk9Y",
            "WRADEh0KGVBSRVNFVF9TRUxFQ1RFRF9WSUFfUFJPWFkQBCqkAQoOUnVsZVRh",
            "cmdldEtpbmQSIAocUlVMRV9UQVJHRVRfS0lORF9VTlNQRUNJRklFRBAAEhoK",
            "FlJVTEVfVEFSR0VUX0tJTkRfUFJPWFkQARIbChdSVUxFX1RBUkdFVF9LSU5E",
            "X0RJUkVDVBACEhoKFlJVTEVfVEFSR0VUX0tJTkRfQkxPQ0sQAxIbChdSVUxF",
            "X1RBUkdFVF9LSU5EX1NFUlZFUhAEMugPCgRDb3JlEjkKB0dldEluZm8SGy5z",
            "aHJpbXBuZy52MS5HZXRJbmZvUmVxdWVzdBoRLnNocmltcG5nLnYxLkluZm8S",
            "QgoKV2F0Y2hTdGF0ZRIeLnNocmltcG5nLnYxLldhdGNoU3RhdGVSZXF1ZXN0",
            "GhIuc2hyaW1wbmcudjEuU3RhdGUwARJiChFMaXN0U3Vic2NyaXB0aW9ucxIl",
            "LnNocmltcG5nLnYxLkxpc3RTdWJzY3JpcHRpb25zUmVxdWVzdBomLnNocmlt",
            "cG5nLnYxLkxpc3RTdWJzY3JpcHRpb25zUmVzcG9uc2USUQoPQWRkU3Vic2Ny",
            "aXB0aW9uEiMuc2hyaW1wbmcudjEuQWRkU3Vic2NyaXB0aW9uUmVxdWVzdBoZ",
            "LnNocmltcG5nLnYxLlN1YnNjcmlwdGlvbhJXChJVcGRhdGVTdWJzY3JpcHRp",
            "b24SJi5zaHJpbXBuZy52MS5VcGRhdGVTdWJzY3JpcHRpb25SZXF1ZXN0Ghku",
            "c2hyaW1wbmcudjEuU3Vic2NyaXB0aW9uEmUKElJlbW92ZVN1YnNjcmlwdGlv",
            "bhImLnNocmltcG5nLnYxLlJlbW92ZVN1YnNjcmlwdGlvblJlcXVlc3QaJy5z",
            "aHJpbXBuZy52MS5SZW1vdmVTdWJzY3JpcHRpb25SZXNwb25zZRJBCgZJbXBv",
            "cnQSGi5zaHJpbXBuZy52MS5JbXBvcnRSZXF1ZXN0Ghsuc2hyaW1wbmcudjEu",
            "SW1wb3J0UmVzcG9uc2USUAoLTGlzdFNlcnZlcnMSHy5zaHJpbXBuZy52MS5M",
            "aXN0U2VydmVyc1JlcXVlc3QaIC5zaHJpbXBuZy52MS5MaXN0U2VydmVyc1Jl",
            "c3BvbnNlElMKDFNlbGVjdFNlcnZlchIgLnNocmltcG5nLnYxLlNlbGVjdFNl",
            "cnZlclJlcXVlc3QaIS5zaHJpbXBuZy52MS5TZWxlY3RTZXJ2ZXJSZXNwb25z",
            "ZRJWCg1SZW1vdmVTZXJ2ZXJzEiEuc2hyaW1wbmcudjEuUmVtb3ZlU2VydmVy",
            "c1JlcXVlc3QaIi5zaHJpbXBuZy52MS5SZW1vdmVTZXJ2ZXJzUmVzcG9uc2US",
            "VgoNU2V0Q2hhaW5FbnRyeRIhLnNocmltcG5nLnYxLlNldENoYWluRW50cnlS",
            "ZXF1ZXN0GiIuc2hyaW1wbmcudjEuU2V0Q2hhaW5FbnRyeVJlc3BvbnNlEjoK",
            "B0Nvbm5lY3QSGy5zaHJpbXBuZy52MS5Db25uZWN0UmVxdWVzdBoSLnNocmlt",
            "cG5nLnYxLlN0YXRlEkAKCkRpc2Nvbm5lY3QSHi5zaHJpbXBuZy52MS5EaXNj",
            "b25uZWN0UmVxdWVzdBoSLnNocmltcG5nLnYxLlN0YXRlEkwKC1Rlc3RMYXRl",
            "bmN5Eh8uc2hyaW1wbmcudjEuVGVzdExhdGVuY3lSZXF1ZXN0Ghouc2hyaW1w",
            "bmcudjEuTGF0ZW5jeVJlc3VsdDABEkIKCkdldFJvdXRpbmcSHi5zaHJpbXBu",
            "Zy52MS5HZXRSb3V0aW5nUmVxdWVzdBoULnNocmltcG5nLnYxLlJvdXRpbmcS",
            "QgoKU2V0Um91dGluZxIeLnNocmltcG5nLnYxLlNldFJvdXRpbmdSZXF1ZXN0",
            "GhQuc2hyaW1wbmcudjEuUm91dGluZxJFCgtHZXRTZXR0aW5ncxIfLnNocmlt",
            "cG5nLnYxLkdldFNldHRpbmdzUmVxdWVzdBoVLnNocmltcG5nLnYxLlNldHRp",
            "bmdzEkUKC1NldFNldHRpbmdzEh8uc2hyaW1wbmcudjEuU2V0U2V0dGluZ3NS",
            "ZXF1ZXN0GhUuc2hyaW1wbmcudjEuU2V0dGluZ3MSRQoLR2V0R2VvRmlsZXMS",
            "Hy5zaHJpbXBuZy52MS5HZXRHZW9GaWxlc1JlcXVlc3QaFS5zaHJpbXBuZy52",
            "MS5HZW9GaWxlcxJFCgtTZXRHZW9GaWxlcxIfLnNocmltcG5nLnYxLlNldEdl",
            "b0ZpbGVzUmVxdWVzdBoVLnNocmltcG5nLnYxLkdlb0ZpbGVzElkKDlVwZGF0",
            "ZUdlb0ZpbGVzEiIuc2hyaW1wbmcudjEuVXBkYXRlR2VvRmlsZXNSZXF1ZXN0",
            "GiMuc2hyaW1wbmcudjEuVXBkYXRlR2VvRmlsZXNSZXNwb25zZRJOCg5HZXRM",
            "b2dTZXR0aW5ncxIiLnNocmltcG5nLnYxLkdldExvZ1NldHRpbmdzUmVxdWVz",
            "dBoYLnNocmltcG5nLnYxLkxvZ1NldHRpbmdzEkgKC1NldExvZ0xldmVsEh8u",
            "c2hyaW1wbmcudjEuU2V0TG9nTGV2ZWxSZXF1ZXN0Ghguc2hyaW1wbmcudjEu",
            "TG9nU2V0dGluZ3MSXAoPTGlzdExvZ1Nlc3Npb25zEiMuc2hyaW1wbmcudjEu",
            "TGlzdExvZ1Nlc3Npb25zUmVxdWVzdBokLnNocmltcG5nLnYxLkxpc3RMb2dT",
            "ZXNzaW9uc1Jlc3BvbnNlEkQKB1JlYWRMb2cSGy5zaHJpbXBuZy52MS5SZWFk",
            "TG9nUmVxdWVzdBocLnNocmltcG5nLnYxLlJlYWRMb2dSZXNwb25zZRJHCghD",
            "bGVhckxvZxIcLnNocmltcG5nLnYxLkNsZWFyTG9nUmVxdWVzdBodLnNocmlt",
            "cG5nLnYxLkNsZWFyTG9nUmVzcG9uc2VCKVoUc2hyaW1wbmcvY29yZS9hcGkv",
            "cGKqAhBTaHJpbXBORy5Db3JlLlYxYgZwcm90bzM="));
      // The empty dependency array tells the runtime this schema links to no other descriptor
      // files. The runtime pairs the first array, of ten enum types, and the message info list
      // with the schema's declarations by position, so both lists must keep the schema's
      // declaration order. Each message info gives the CLR type, its static Parser, its property
      // names in field order (null when the message has no fields), and its oneof names.
      // ReadLogRequest and ClearLogRequest declare a oneof named Log, whose members cannot be set
      // together. Settings and SetGeoFilesRequest list field names as oneof names too, which is
      // how per-field presence is tracked. The nulls after these arguments mean no extensions,
      // nested enums or nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::ShrimpNG.Core.V1.CoreEngine), typeof(global::ShrimpNG.Core.V1.SubscriptionUpdate), typeof(global::ShrimpNG.Core.V1.GeoFileOutcome), typeof(global::ShrimpNG.Core.V1.Mode), typeof(global::ShrimpNG.Core.V1.Status), typeof(global::ShrimpNG.Core.V1.ChainSkip), typeof(global::ShrimpNG.Core.V1.FetchReason), typeof(global::ShrimpNG.Core.V1.LatencyMethod), typeof(global::ShrimpNG.Core.V1.Preset), typeof(global::ShrimpNG.Core.V1.RuleTargetKind), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.GetSettingsRequest), global::ShrimpNG.Core.V1.GetSettingsRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.SetSettingsRequest), global::ShrimpNG.Core.V1.SetSettingsRequest.Parser, new[]{ "Settings" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.Settings), global::ShrimpNG.Core.V1.Settings.Parser, new[]{ "SubscriptionUpdate", "Mode", "SendHwid", "CustomHwid", "Hwid", "AutomaticHwid", "CoreEngine" }, new[]{ "SendHwid", "CustomHwid" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.GetGeoFilesRequest), global::ShrimpNG.Core.V1.GetGeoFilesRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.GeoFiles), global::ShrimpNG.Core.V1.GeoFiles.Parser, new[]{ "AutoUpdate", "Source", "Sources", "UpdatedAtMs", "Updating" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.SetGeoFilesRequest), global::ShrimpNG.Core.V1.SetGeoFilesRequest.Parser, new[]{ "AutoUpdate", "Source" }, new[]{ "AutoUpdate", "Source" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.UpdateGeoFilesRequest), global::ShrimpNG.Core.V1.UpdateGeoFilesRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.UpdateGeoFilesResponse), global::ShrimpNG.Core.V1.UpdateGeoFilesResponse.Parser, new[]{ "Results", "State" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.GeoFileResult), global::ShrimpNG.Core.V1.GeoFileResult.Parser, new[]{ "Name", "Outcome", "MissingCodes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.GetInfoRequest), global::ShrimpNG.Core.V1.GetInfoRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.Info), global::ShrimpNG.Core.V1.Info.Parser, new[]{ "CoreVersion", "XrayVersion", "RynetVersion", "RynetPresent" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.WatchStateRequest), global::ShrimpNG.Core.V1.WatchStateRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.State), global::ShrimpNG.Core.V1.State.Parser, new[]{ "Status", "Mode", "ServerId", "ServerName", "ProxyHost", "ProxyPort", "ConnectedAtMs", "Error", "SelectedServerId", "DataVersion", "CoreEngine", "ChainEntryId", "ChainEntryName", "ChainVia", "ChainSkip", "ChainSkipProtocol" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.Subscription), global::ShrimpNG.Core.V1.Subscription.Parser, new[]{ "Id", "Url", "Name", "UpdatedAtMs", "LastError", "ServerCount", "Upload", "Download", "Total", "ExpireAtMs", "UpdateIntervalMinutes", "SupportUrl", "WebPageUrl", "Announce", "LastFailure" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.FetchFailure), global::ShrimpNG.Core.V1.FetchFailure.Parser, new[]{ "Reason", "HttpStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ListSubscriptionsRequest), global::ShrimpNG.Core.V1.ListSubscriptionsRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ListSubscriptionsResponse), global::ShrimpNG.Core.V1.ListSubscriptionsResponse.Parser, new[]{ "Subscriptions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.AddSubscriptionRequest), global::ShrimpNG.Core.V1.AddSubscriptionRequest.Parser, new[]{ "Url" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.UpdateSubscriptionRequest), global::ShrimpNG.Core.V1.UpdateSubscriptionRequest.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.RemoveSubscriptionRequest), global::ShrimpNG.Core.V1.RemoveSubscriptionRequest.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.RemoveSubscriptionResponse), global::ShrimpNG.Core.V1.RemoveSubscriptionResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ImportRequest), global::ShrimpNG.Core.V1.ImportRequest.Parser, new[]{ "Text" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ImportResponse), global::ShrimpNG.Core.V1.ImportResponse.Parser, new[]{ "Servers", "Subscriptions", "Failures" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ImportFailure), global::ShrimpNG.Core.V1.ImportFailure.Parser, new[]{ "Url", "Code", "Message", "Failure" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.Server), global::ShrimpNG.Core.V1.Server.Parser, new[]{ "Id", "SubscriptionId", "Name", "Protocol", "Transport", "Security", "Balancer", "FullConfig", "ServerDescription", "CategoryHeader", "CategoryServerCount", "Unchainable" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ListServersRequest), global::ShrimpNG.Core.V1.ListServersRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ListServersResponse), global::ShrimpNG.Core.V1.ListServersResponse.Parser, new[]{ "Servers", "SelectedServerId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.SelectServerRequest), global::ShrimpNG.Core.V1.SelectServerRequest.Parser, new[]{ "Id" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.SelectServerResponse), global::ShrimpNG.Core.V1.SelectServerResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.RemoveServersRequest), global::ShrimpNG.Core.V1.RemoveServersRequest.Parser, new[]{ "Ids" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.RemoveServersResponse), global::ShrimpNG.Core.V1.RemoveServersResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.SetChainEntryRequest), global::ShrimpNG.Core.V1.SetChainEntryRequest.Parser, new[]{ "ServerId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.SetChainEntryResponse), global::ShrimpNG.Core.V1.SetChainEntryResponse.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ConnectRequest), global::ShrimpNG.Core.V1.ConnectRequest.Parser, new[]{ "Mode" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.DisconnectRequest), global::ShrimpNG.Core.V1.DisconnectRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.TestLatencyRequest), global::ShrimpNG.Core.V1.TestLatencyRequest.Parser, new[]{ "ServerIds", "Method" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.LatencyResult), global::ShrimpNG.Core.V1.LatencyResult.Parser, new[]{ "ServerId", "DelayMs", "Error" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.Routing), global::ShrimpNG.Core.V1.Routing.Parser, new[]{ "Preset", "Direct", "Proxy", "Rules" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.RoutingRule), global::ShrimpNG.Core.V1.RoutingRule.Parser, new[]{ "Id", "Name", "Enabled", "Entries", "Port", "Network", "Protocols", "Target", "TargetMissing" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.RuleTarget), global::ShrimpNG.Core.V1.RuleTarget.Parser, new[]{ "Kind", "ServerId", "SubscriptionId", "ServerName" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.GetRoutingRequest), global::ShrimpNG.Core.V1.GetRoutingRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.SetRoutingRequest), global::ShrimpNG.Core.V1.SetRoutingRequest.Parser, new[]{ "Routing" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.GetLogSettingsRequest), global::ShrimpNG.Core.V1.GetLogSettingsRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.LogSettings), global::ShrimpNG.Core.V1.LogSettings.Parser, new[]{ "Level", "ServiceLogReadable", "ServiceLogPath", "ServiceLogSize" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.SetLogLevelRequest), global::ShrimpNG.Core.V1.SetLogLevelRequest.Parser, new[]{ "Level" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ListLogSessionsRequest), global::ShrimpNG.Core.V1.ListLogSessionsRequest.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ListLogSessionsResponse), global::ShrimpNG.Core.V1.ListLogSessionsResponse.Parser, new[]{ "Sessions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.LogSession), global::ShrimpNG.Core.V1.LogSession.Parser, new[]{ "Id", "StartedAtMs", "EndedAtMs", "Active", "ServerId", "ServerName", "Address", "SubscriptionId", "SubscriptionName", "Mode", "Records" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ReadLogRequest), global::ShrimpNG.Core.V1.ReadLogRequest.Parser, new[]{ "SessionId", "Service", "Offset" }, new[]{ "Log" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ReadLogResponse), global::ShrimpNG.Core.V1.ReadLogResponse.Parser, new[]{ "Lines", "Next", "Size", "Restarted", "Active" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ClearLogRequest), global::ShrimpNG.Core.V1.ClearLogRequest.Parser, new[]{ "Sessions", "Service" }, new[]{ "Log" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ShrimpNG.Core.V1.ClearLogResponse), global::ShrimpNG.Core.V1.ClearLogResponse.Parser, null, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
