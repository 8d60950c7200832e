/*
 * Bundles the three kinds of common content that CommonContentDAO saves per user: FAQ entries,
 * company files and answers. Nothing here creates the lists, so each one is null until assigned.
 */
using System.Collections.Generic;

using EvsaNia.Messages;

namespace EvsaNia.Echat
{
    public class CommonContentBean
    {
        private List<FQAinfo> _fqalist;
        public List<FQAinfo> fqalist
        {
            get { return _fqalist; }
            set { _fqalist = value; }
        }

        private List<CompanyFileInfo> _filelist;
        public List<CompanyFileInfo> filelist
        {
            get { return _filelist; }
            set { _filelist = value; }
        }

        private List<CommentInfo> _commnetlist;
        public List<CommentInfo> commnetlist
        {
            get { return _commnetlist; }
            set { _commnetlist = value; }
        }
    }
}
