/*
 * Contract for asynchronously uploading GL transactions and for deleting a whole batch by its
 * batch number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talbevia.Reports.Writeback.GLWriteback
{
    public interface IGLTransactionUpload
	{
		Task UploadAsync(IEnumerable<GLTransaction> transactions);
		Task DeleteBatchAsync(string batchNbr);
	}
}
