/*
 * Holds one error-log entry as a mutable entity. Both constructors leave Id at Guid.Empty; the
 * full one sets every other field, and Update changes only the fields it is given.
 */
using System;

namespace Sellerix.ErrorDashboard.DAL.Models;

public class ErrorLog
{
    public ErrorLog()
    {
    }

    public ErrorLog(byte operationCode, short errorCode, string message, DateTime time, byte status,
        string appName, string instanceId)
    {
        OperationCode = operationCode;
        ErrorCode = errorCode;
        Message = message;
        Time = time;
        Status = status;
        AppName = appName;
        InstanceId = instanceId;
    }

    /// <summary>
    /// EF Core by convention generates a value for a Guid key when the entity is added.
    /// </summary>
    public Guid Id { get; set; }

    public byte OperationCode { get; set; }

    public short ErrorCode { get; set; }

    public string Message { get; set; }

    public DateTime Time { get; set; }

    public byte Status { get; set; }

    public string AppName { get; set; }

    public string InstanceId { get; set; }

    /// <summary>Replaces each field whose argument is not null and leaves the others as they are.</summary>
    public void Update(byte? operationCode, short? errorCode, string message, DateTime? time, byte? status,
        string appName, string instanceId)
    {
        // Nullable value types keep "not given" apart from zero: Update(null, 0, ...) keeps
        // OperationCode but sets ErrorCode to 0.
        OperationCode = operationCode ?? OperationCode;
        ErrorCode = errorCode ?? ErrorCode;
        Message = message ?? Message;
        Time = time ?? Time;
        Status = status ?? Status;
        AppName = appName ?? AppName;
        InstanceId = instanceId ?? InstanceId;
    }
}
