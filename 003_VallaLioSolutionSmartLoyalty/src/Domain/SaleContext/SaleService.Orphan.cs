using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.Adapter;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Service.SaleContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.SaleContext
{
    /// <summary>
    /// Orphan articles: articles of a franchise group's point of sale that are linked to no
    /// loyalty article (Orphan rows; no service here writes them). A patch (OrphanPatched) names
    /// the loyalty article for one of them, and the orphan-article update links every orphan that
    /// has a patch.
    /// </summary>
    public partial class SaleService
    {
        /// <summary>The orphans not linked yet.</summary>
        public IEnumerable<OrphanDto> QueryOphan()
        {
            var orphans = _context.Query<Orphan>().Where(o => o.ArticleId == null)
                .OrderBy(o => o.FranchiseGroupId).ThenBy(o => o.FranchiseArticleId).ToList();
            return TypeAdapterFactory.CreateTypeAdapter().Adapt<List<OrphanDto>>(orphans);
        }

        /// <summary>
        /// Records the patch of the franchise group's article, replacing an earlier one; the
        /// loyalty article must exist.
        /// </summary>
        public OrphanPatchedDto AddOrphanPatched(OrphanPatchedDto orphanPatchedInfo)
        {
            if (!_context.Query<Article>().Any(a => a.Id == orphanPatchedInfo.ArticleId))
            {
                throw BusinessRulesCode.ProductNotExists.NewBusinessException();
            }
            var patch = GetOrphanPatched(orphanPatchedInfo.FranchiseGroupId, orphanPatchedInfo.FranchiseArticleId);
            if (patch == null)
            {
                patch = new OrphanPatched
                {
                    FranchiseGroupId = orphanPatchedInfo.FranchiseGroupId,
                    FranchiseArticleId = orphanPatchedInfo.FranchiseArticleId
                };
                _context.Add(patch);
            }
            patch.ArticleId = orphanPatchedInfo.ArticleId;
            patch.PatchedDate = DateTimeOffset.Now;
            _context.SaveChanges();
            return TypeAdapterFactory.CreateTypeAdapter().Adapt<OrphanPatchedDto>(patch);
        }

        /// <summary>The patch of the franchise group's article, or null.</summary>
        public OrphanPatchedDto GetOrphan(Guid franchiseGroupId, int franchiseArticleId)
        {
            return TypeAdapterFactory.CreateTypeAdapter().Adapt<OrphanPatchedDto>(GetOrphanPatched(franchiseGroupId, franchiseArticleId));
        }

        /// <summary>Links each orphan that has a patch to its article; true when one was linked.</summary>
        public bool OrphanArticleUpdate()
        {
            var patches = _context.Query<OrphanPatched>().ToList();
            var linked = false;
            foreach (var orphan in _context.Query<Orphan>().Where(o => o.ArticleId == null).ToList())
            {
                var patch = patches.FirstOrDefault(p => p.FranchiseGroupId == orphan.FranchiseGroupId && p.FranchiseArticleId == orphan.FranchiseArticleId);
                if (patch != null)
                {
                    orphan.ArticleId = patch.ArticleId;
                    linked = true;
                }
            }
            _context.SaveChanges();
            return linked;
        }

        private OrphanPatched GetOrphanPatched(Guid franchiseGroupId, int franchiseArticleId)
        {
            return _context.Query<OrphanPatched>()
                .FirstOrDefault(p => p.FranchiseGroupId == franchiseGroupId && p.FranchiseArticleId == franchiseArticleId);
        }
    }
}
