using System;

namespace MelvoZa.Message
{
    /// <summary>
    /// A message of the message centre as its lists show it.
    /// </summary>
    public interface IEDoc2Message
    {
        int MessageId { get; }

        string OperatorName { get; }

        int OptOperatorId { get; }

        bool IsRead { get; }

        DateTime OptTime { get; }

        int MsgType { get; }

        int NotifyType { get; }

        int OptType { get; }

        int OptDestId { get; }

        string OptDestName { get; }

        int OptSourceId { get; }

        string OptSourceName { get; }

        int OptParentId { get; }

        string OptParentName { get; }

        string Content { get; }
    }

    /// <summary>
    /// The kinds of messages (IEDoc2Message.MsgType).
    /// </summary>
    public enum EDoc2MessageType
    {
        Custom = 1,
        Subscription = 2048,
        TeamCreate = 4,
        AddTeammate = 8
    }

    /// <summary>
    /// Who a user's message goes to: users, positions (Duty), the organisation, departments, or users and departments.
    /// </summary>
    public enum EDoc2InceptManType
    {
        Man = 1,
        Department = 2,
        Duty = 3,
        Organization = 4,
        ManAndDepartment = 5
    }

    /// <summary>
    /// Bounds of ids: users' identity ids start at EDoc2UserMinkey.
    /// </summary>
    public enum EDoc2LimitedValue
    {
        EDoc2UserMinkey = 1
    }
}
