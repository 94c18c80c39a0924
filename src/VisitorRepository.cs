/*
 * Queries visitors and their card requisitions through the shared GenericRepository. It finds open
 * requisitions for a scanned card, steps to the next or previous visitor by number, and reads the
 * highest live visitor number.
 */
using track.application.Dtos.Pages;
using track.application.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace track.infrastructure.data.Repositories
{
    public class VisitorRepository : IVisitorRepository
    {
        private readonly GenericRepository _repository;

        public VisitorRepository(GenericRepository repository)
        {
            _repository = repository;
        }

        public List<ReturnCardDto> GetVisitorUnreturnedCard(string cardNumber)
        {
            // cardNumber must not be null, since Trim is called on it directly. Trimming and
            // removing CR and LF turn input such as "1234\r\n" into "1234" before matching.
            var sanitizedCardNumber = cardNumber.Trim().Replace("\n", "").Replace("\r", "");

            // Lists every open requisition for the card and leaves out returned or deleted ones.
            // Because the filter requires returnDate IS NULL, ReturnDate always comes back as
            // 1900-01-01. A missing expiringDate is replaced by that same date.
            var sqlSelectUnreturnedCard = @"
                SET DATEFORMAT ymd;
                SELECT 
                    v.idVisitors AS IdVisitor,
                    cReq.idVisitorCardRequisition AS IdVisitorCardRequisition,
                    v.number AS Number,
                    v.name AS Name,
                    v.company AS Company,
                    v.allowMasterAssociation AS AllowMasterAssociation,
                    v.master AS Master,
                    cReq.cardNumber AS CardNumber,
                    cReq.balance AS Balance,
                    cReq.requisitionDate AS RequisitionDate,
                    ISNULL(cReq.returnDate, '1900-01-01') AS ReturnDate,
                    ISNULL(cReq.expiringDate, '1900-01-01') AS ExpiringDate
                FROM VisitorCardRequisition cReq
                INNER JOIN Visitors v ON cReq.idVisitor = v.idVisitors
                WHERE cReq.deletedAt IS NULL
                  AND cReq.returnDate IS NULL
                  AND cReq.cardNumber = @CardNumber";

            return _repository.QueryCustom<ReturnCardDto>(sqlSelectUnreturnedCard,
                new { CardNumber = sanitizedCardNumber }).ToList();
        }

        public Guid? GetNextVisitorId(int currentNumber)
        {
            // Steps forward by number. With visitors numbered 5, 7 and 9 and currentNumber 7, the
            // id of visitor 9 is returned; from 9 there is no row. deletedAt is not tested here,
            // unlike in GetMaxVisitorNumber.
            var sql = $@"
                SELECT TOP 1 idVisitors
                FROM Visitors
                WHERE number > {currentNumber}
                ORDER BY number ASC;";
            return _repository.QueryScalar<Guid?>(sql, null);
        }

        public Guid? GetPreviousVisitorId(int currentNumber)
        {
            // Mirror of GetNextVisitorId: from 7 in the same example it returns visitor 5.
            var sql = $@"
                SELECT TOP 1 idVisitors
                FROM Visitors
                WHERE number < {currentNumber}
                ORDER BY number DESC;";
            return _repository.QueryScalar<Guid?>(sql, null);
        }

        public int GetMaxVisitorNumber()
        {
            var sqlGetMaxVisitorNumber = @"SELECT MAX(number) FROM Visitors WHERE deletedAt IS NULL";
            // MAX over no live rows is NULL, which GetValueOrDefault turns into 0.
            return _repository.QueryScalar<int?>(sqlGetMaxVisitorNumber, null).GetValueOrDefault();
        }
    }
}
