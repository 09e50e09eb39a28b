/*
 * Declares IErrorLogRepository with no members, so implementing it requires nothing.
 */
namespace Sellerix.ErrorDashboard.DAL.Repository.Base;

public interface IErrorLogRepository
{
}
