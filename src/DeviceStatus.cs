/*
 * Plain data classes with no behaviour: one holds device, certificate and licence state, several
 * describe users, remote hosts and signing log entries, and most of the rest wrap a list or
 * message with a Success flag and an optional Error. Most optional values are nullable, while
 * required text defaults to an empty string rather than null.
 */
using System.Collections.Generic;
namespace SolvaDex
{
 /// <summary>
 /// Every string here starts as an empty string, so it is never null unless explicitly set, and
 /// SignMode starts as "local". RemoteHost is the only nullable member.
 /// </summary>
 public class DeviceStatus { public bool Connected { get; set; } public int SlotCount { get; set; } public string CertSubject { get; set; } = ""; public string CertIssuer { get; set; } = ""; public string CertSerial { get; set; } = ""; public string CertExpiry { get; set; } = ""; public string MachineKey { get; set; } = ""; public string HardwareUUID { get; set; } = ""; public string SerialNumber { get; set; } = ""; public bool Licensed { get; set; } public string LicenseStatus { get; set; } = ""; public string LicenseMsg { get; set; } = ""; public string SignMode { get; set; } = "local"; public string? RemoteHost { get; set; } }
 public class OnlineUser { public int? Id { get; set; } public string Username { get; set; } = ""; public string? FullName { get; set; } public string? Role { get; set; } public string? Company { get; set; } public string? TaxCode { get; set; } }
 public class RemoteHost { public string Id { get; set; } = ""; public string? Name { get; set; } public bool? IsOnline { get; set; } public string? CertSubject { get; set; } public string? CertSerial { get; set; } public string? CertExpiry { get; set; } public string? IpAddress { get; set; } public string? LastSeen { get; set; } }
 public class SignLog { public int? Id { get; set; } public string? Status { get; set; } public string? Operation { get; set; } public string? SignedAt { get; set; } public string? HashHex { get; set; } public int? DurationMs { get; set; } public string? ErrorMsg { get; set; } }
 /// <summary>
 /// Unlike OnlineUser, Id is a non-nullable int, so an unset value reads as 0 rather than null.
 /// </summary>
 public class AdminUser { public int Id { get; set; } public string Username { get; set; } = ""; public string? FullName { get; set; } public string? Company { get; set; } public string? TaxCode { get; set; } public string? Role { get; set; } public bool? IsActive { get; set; } public string? LastLogin { get; set; } }
 /// <summary>
 /// The null! initialiser only silences the nullable warning, so User is still null until something
 /// assigns it, even though its type says otherwise.
 /// </summary>
 public class LoginResp { public bool Success { get; set; } public string? Error { get; set; } public string? Token { get; set; } public OnlineUser User { get; set; } = null!; }
 public class MeResp { public bool Success { get; set; } public OnlineUser User { get; set; } = null!; }
 public class HostsResp { public bool Success { get; set; } public string? Error { get; set; } public List<RemoteHost>? Hosts { get; set; } }
 /// <summary>
 /// Page, Pages and Total are nullable, so paging information may be absent even when Logs is
 /// present.
 /// </summary>
 public class LogsResp { public bool Success { get; set; } public string? Error { get; set; } public List<SignLog>? Logs { get; set; } public int? Page { get; set; } public int? Pages { get; set; } public int? Total { get; set; } }
 public class UsersResp { public bool Success { get; set; } public string? Error { get; set; } public List<AdminUser>? Users { get; set; } }
 public class Simple { public bool Success { get; set; } public string? Error { get; set; } public string? Message { get; set; } }
 public class SignFileResp { public bool Success { get; set; } public string? Error { get; set; } public string? FileName { get; set; } public string? SignedData { get; set; } public string? Message { get; set; } }
 /// <summary>
 /// Unlike the other response classes, this one has no Success or Error, only the Licensed flag and
 /// an optional message.
 /// </summary>
 public class LicenseResp { public bool Licensed { get; set; } public string? Message { get; set; } }
 public class PendingPrompt { public bool Pending { get; set; } public string? Id { get; set; } public string? Company { get; set; } public string? TaxCode { get; set; } public string? InvoiceId { get; set; } public string? Domain { get; set; } public string? SignMode { get; set; } }
 /// <summary>
 /// Cancelled is separate from Pin, so an empty or null Pin on its own does not mean the entry was
 /// cancelled.
 /// </summary>
 public class PinResult { public string? Pin { get; set; } public bool Cancelled { get; set; } }
}
