using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace cz.GarviZo.WebControls
{
	/// <summary>
	/// DataGrid whose rendering is rebuilt by hand. Items can be split into several side-by-side
	/// tables, padded with empty rows, and wrapped in an outer table so the pager sits outside
	/// them.
	/// </summary>
	public class cssDataGrid : DataGrid, ILocalizable
	{
        // funkce pouzita k detekci toho, zda-li se ma pouzit alternativni styl renderovani radky
        public delegate bool BooleanDelegate(cssDataGrid sender, object data);

        // vyctovy datovy typ, ktery predstavuje ruzne zpusoby alternace radku
        public enum eAlternatingType
        {
            Odd = 0,        // odd radky renderovat jako Alternating
            Even = 1,       // even radky renderovat jako Alternating
            Event = 2,       // pokouse se alternaci radku provest s pomoci ruzne logiky pres event eventAcquireAlternating
            DataKeyChange = 3       // alternace se zmeni pouze pri zmene DataKey
        } ;


		/////////////////////////////////////////////////////////////////////////// data
		
		// styly
		private string			_baseCssClass;
		
		// rozdeli do vice sloupcu
		private int 			_repeatingColumns;
		
		// minimalni pocet radek v tabulce (pri rozdeleni sloupcu na vice casti)
		private int 			_minRowCount;
		
		// pocet polozek v jednom sloupci (plati pro repeating columns)
		private int 			_itemCountPerColumn;
		
		// promenna k urceni, zda-li se ma delit sloupec (nebo zustat, pokud je malo polozek)
		private bool 			_columnRepeatingActive;
		
		// promenna, ktera rika, zda-li se maji vytvaret prazdne radky
		// jsou li nastaveny, pak se minimalni pocet radku da na minRowCount, jinak se vezme columnsRepeatingCount nebo RowCount
		private bool 			_createEmptyRows;
        private string 			_emptyRowCssStyle = String.Empty;
			
		// sloupec se v radce bude mergovat
		private bool 			_mergeEmptyRow;
		
		// css styl sloupce, ktery se zobrazi pouze kdyz jsou sloupce rozkopirovane
        private string 			_repeatingColumnCssStyle = String.Empty;

		
		// typ specialniho zobrazeni (alternace radku) 
		private eAlternatingType	_alternatingType = eAlternatingType.Even;
		
		// pager grids
		private bool 			_pagerInsideTable = true;
		
		/// <summary>
		/// hodnota dat na poslednim (predchozim) wiersz. Vyuzivano k detekci zmeny a tim i k alternaci - pouziti v CreateItem
		/// </summary>
		private object			_alternatingLastDataKey;
		
		/// <summary>
		/// stav druheho alternovaciho stavu
		/// </summary>
		private bool 			_alternatingDataKeyAlternating = true;

		private bool 			_javascriptHighlight;
		private bool 			_generateRowsId;
        private string _RowsIdFormat = "{0}_{1}_{2}";
        private string _RowsIdPrefix = String.Empty;
        private string _RowsIdPrefixField = String.Empty;

		// styly separatoru a horniho pageru
		private TableItemStyle 	_separatorStyle;
		private TableItemStyle 	_pagerTopStyle;

		/// <summary>
		/// alternace radek
		/// </summary>
        public event BooleanDelegate eventAcquireAlternating;
        private bool OnAcquireAlternating(int datasetIndex)
        {
            // The delegate's object parameter receives the data source index as a boxed int. With
            // no handler attached, every row is treated as a normal item.
            return eventAcquireAlternating != null ? eventAcquireAlternating(this, datasetIndex) : false;
        }
		
		/// <summary>
		/// event, ktery se spusti vzdy pred vykreslenim gridu. Muze se pouzit k doplneni stylu nebo k inicializacim, ktere se provadi vzdy na zacatku, ale jsou zavisle na klonkretni instanci
		/// </summary>
		public event System.EventHandler RenderBegin;
        private void OnRenderBegin()
        {
            if (RenderBegin != null)
                RenderBegin(this, EventArgs.Empty);
        }

		[
			// vlozi do kategorie Extended
			Category("Extended")		,
			
			// prida do property grid zaskrtavaci okenko
			Browsable(true)				,
			
			// hodnota za kterou se mozne nechat ukladat do XML 
			DefaultValue(0)				
		]
		public int RepeatingColumns
		{
			get
			{
				return(_repeatingColumns);
			}
			set
			{
				_repeatingColumns = value;
			}
		}

		[
			Category("Extended")		,
			Browsable(true)				,
			DefaultValue(5)
		]
		public int MinRowCount
		{
			get
			{
				return(_minRowCount);
			}
			set
			{
				_minRowCount = value;
			}
		}


		[
			Category("Extended")		,
			Browsable(true)				,
			DefaultValue("")				
		]
		public string RepeatingColumnCssStyle
		{
			get
			{
				return(_repeatingColumnCssStyle);
			}
			set
			{
				_repeatingColumnCssStyle = value;
			}
		}

		[
			Category("Extended")		,
			Browsable(true)				,
			DefaultValue(eAlternatingType.Even)				
		]
		public eAlternatingType AlternatingType
		{
			get
			{
				return(_alternatingType);
			}
			set
			{
				_alternatingType = value;
			}
		}

		[
			Category("Extended")		,
			Browsable(true)				,
			DefaultValue(false)				
		]
		public bool CreateEmptyRows
		{
			get
			{
				return(_createEmptyRows);
			}
			set
			{
				_createEmptyRows = value;
			}
		}

		[
			Category("Extended")		,
			Browsable(true)				,
			DefaultValue("")				
		]
		public string EmptyRowCssStyle
		{
			get
			{
				return(_emptyRowCssStyle);
			}
			set
			{
				_emptyRowCssStyle = value;
			}
		}


		[
			Category("Extended")		,
			Browsable(true)				,
			DefaultValue(false)				
		]
		public bool MergeEmptyRow
		{
			get
			{
				return(_mergeEmptyRow);
			}
			set
			{
				_mergeEmptyRow = value;
			}
		}

		[
			Category("Extended")		,
			Browsable(true)				,
			DefaultValue(true)				
		]
		public bool PagerInsideTable
		{
			get
			{
				return(_pagerInsideTable);
			}
			set
			{
				_pagerInsideTable = value;
			}
		}

		[
			Category("Extended")		,
			Browsable(true)				,
			DefaultValue(false)			
		]
		public bool JavascriptHighlight
		{
			get
			{
				return (_javascriptHighlight);
			}
			set
			{
				_javascriptHighlight = value;
			}
		}

		[
			Category("Extended")		,
			Browsable(true)				,
			DefaultValue(false)			
		]
		public bool GenerateRowsID
		{
			get
			{
				return (_generateRowsId);
			}
			set
			{
				_generateRowsId = value;
			}
		}
        [
            Category("Extended")        ,
            Browsable(true)             ,
            DefaultValue("")            ,
            Description("Pattern which will be use for ID formating. {0} is grid's client ID, {1} is prefix, {2} is row item index")
        ]
        public string RowsIdFormat
        {
            get { return (_RowsIdFormat); }
            set { _RowsIdFormat = value; }
        }
        [
            Category("Extended")        ,
            Browsable(true)             ,
            DefaultValue("")            
        ]
        public string RowsIdPrefix
        {
            get { return (_RowsIdPrefix); }
            set { _RowsIdPrefix = value; }
        }
        [
            Category("Extended")        ,
            Browsable(true)             ,
            DefaultValue("")            ,
            Description("Column or property in datasource which will be used as prefix source")
        ]
        public string RowsIdPrefixField
        {
            get { return (_RowsIdPrefixField); }
            set { _RowsIdPrefixField = value; }
        }

        /// <summary>
        /// Option to skip rendering of the root table element
        /// </summary>
        [
            Category("Extended"),
            Browsable(true),
            DefaultValue(false),
            Description("Skip rendering of root table - /table element")
        ]
        public bool SkipTableHtmlElement { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public cssDataGrid() : base()
		{
			_baseCssClass = "";
		}

		/// <summary>
		/// set base css style. Changing styles in propeties will overwrite this setting
		/// </summary>
		public string CssBaseStyle
		{
			get
			{
				return (_baseCssClass);
			}
			set
			{
				_baseCssClass=value;
				// Setting the base class overwrites every item style's CssClass; an empty value
				// clears them all. Set individual styles after this, not before.
				SetStyles();
			}
		}

		/// <summary>
		/// Nastavy default styly na adekvatni visl. tridy
		/// </summary>
		private void SetStyles()
		{
			if(_baseCssClass.Length<=0)
			{
				// neni zadan alespon jeden takovy
				ItemStyle.CssClass="";
				AlternatingItemStyle.CssClass="";
				HeaderStyle.CssClass="";
				FooterStyle.CssClass="";
				CssClass="";
				EditItemStyle.CssClass="";
				SelectedItemStyle.CssClass="";
				PagerStyle.CssClass="";
			}
			else
			{
				// For example, base "grid" gives gridItemNorm, gridItemAlt, gridHeader,
				// gridFooter, gridItemEdit, gridItemSel and gridPager.
				ItemStyle.CssClass=_baseCssClass + "ItemNorm";
				AlternatingItemStyle.CssClass=_baseCssClass+"ItemAlt";
				HeaderStyle.CssClass=_baseCssClass+"Header";
				FooterStyle.CssClass=_baseCssClass+"Footer";
				EditItemStyle.CssClass=_baseCssClass+"ItemEdit";
				SelectedItemStyle.CssClass=_baseCssClass+"ItemSel";
				PagerStyle.CssClass=_baseCssClass+"Pager";
				CssClass=_baseCssClass;
			}
		}

		/// <summary>
		/// TableItemStyle which can be usually set only at runtime of page.
		/// </summary>
		public TableItemStyle SeparatorItemStyle
		{
			get
			{
				return (_separatorStyle);
			}
			set
			{
				_separatorStyle = value;
			}
		}

		/// <summary>
		/// style of top pager item when PagerStyle and PagerStyle.Position has top position.
		/// </summary>
		public TableItemStyle PagerTopStyle
		{
			get
			{
				return (_pagerTopStyle);
			}
			set
			{
				_pagerTopStyle = value;
			}
		}

		/// <summary>
		/// PreRender. Implementace algoritmu na urceni poctu radek a na urceni,
		/// zda-li se pouzije dalsi sloupec
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreRender(EventArgs e)
		{
			// urceni zda-li se budou vytvaret dodatecne sloupce (doplnovani radek o prazdne mista)
			if(_repeatingColumns>0)
			{
				// urceni poctu radek
				_itemCountPerColumn=(int)(Math.Max(_minRowCount,Math.Ceiling(((float)this.Items.Count/(float)((float)_repeatingColumns)))));
				// urceni, zda-li se ma delit na dalsi sloupec
				if(this.Items.Count>_itemCountPerColumn) _columnRepeatingActive=true;
			}
			else
			{
				// Without repeating columns, MinRowCount alone sets how many rows CreateEmptyRows
				// pads up to.
				_itemCountPerColumn=_minRowCount;
			}
		
			// Items.Count is only final after data binding, so this runs in PreRender.
			// _columnRepeatingActive is never reset to false here, so once set it stays set on
			// this instance.
			base.OnPreRender(e);
		}


		/// <summary>
		/// pretizen, aby se nerenderoval wrapper, ale nejdulezitejsi atribut "id"
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			// No wrapper tag is opened. The id is only queued, so it lands on the next tag
			// written, which is the outer layout table or the grid table.
			writer.AddAttribute("id", ClientID);
		}

        private void RenderTableBegin(HtmlTextWriter writer)
        {
            // pokud je aktivni repeating, pak nejdrive nejaky div/table
            if (_columnRepeatingActive || (AllowPaging && !_pagerInsideTable))
                writer.RenderBeginTag(HtmlTextWriterTag.Td);

            if (!SkipTableHtmlElement)
            {
                // Styles given to the control are written as attributes; otherwise only the CSS
                // class is written.
                if (ControlStyleCreated && ControlStyle != null)
                {
                    ControlStyle.AddAttributesToRender(writer);
                }
                else if (CssClass.Length > 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
                }

                writer.RenderBeginTag(HtmlTextWriterTag.Table);
            }
        }

        private void RenderTableEnd(HtmlTextWriter writer)
        {
            // pri repeating nejdriv ukoncit table
            if (!SkipTableHtmlElement)
            {
                writer.RenderEndTag();
            }

            // pokud je aktivni repeating, pak nejdrive ukoncit table
            if (_columnRepeatingActive || (AllowPaging && !_pagerInsideTable))
                writer.RenderEndTag();
        }

        /// <summary>
		/// tag konci ve 2 castech
		/// 1. uzavreni tableu v pripade, ze bylo otevreno
		/// 2. dokonceni wrapperu (div nebo td) pri pouziti allPaging
		/// </summary>
		/// <param name="writer"></param>
		public override void RenderEndTag(HtmlTextWriter writer)
		{
			// pri repeating nejdriv ukoncit table
            this.RenderTableEnd(writer);
            // pokud je aktivni repeating, pak nejdrive ukoncit table
			if(_columnRepeatingActive || ((AllowPaging && !_pagerInsideTable)))
			{
				// Closes the outer row before the bottom pager. RenderBottomPager writes its own
				// row, then the outer table is closed.
				writer.RenderEndTag();
				RenderBottomPager(writer);
				// ukoncit table cell
				writer.RenderEndTag();
			}
		}



		/// <summary>
		/// vykresleni tabulky
		/// </summary>
		/// <param name="writer"></param>
		protected override void Render(HtmlTextWriter writer)
		{
			if(!Visible) return;

			// nejdriv spusti event, ktery muze provadet nejake vlastni tweakingove akce, treba
			// prislusne nastaveni pred vykreslenim tabulky.
			OnRenderBegin();

			// nasleduje vlastni vykresleni
			RenderBeginTag(writer);
			RenderContents(writer);
			RenderEndTag(writer);
		}

		private void RenderHeader(DataGridItem item, HtmlTextWriter writer)
		{
			// kontrola na nullovost, jelikoz ItemHeader se vyskytuje pouze pokud je povoleno
			// jeho zobrazeni, jinak jde o null ref
			if(item==null) return;
			RenderGridItem (item, writer, ListItemType.Header);
		}
		private void RenderFooter(DataGridItem item, HtmlTextWriter writer)
		{
			// kontrola na nullovost, jelikoz Footer se vyskytuje pouze pokud je povoleno
			// jeho zobrazeni, jinak jde o null ref
			if(item==null) return;
			RenderGridItem (item, writer, ListItemType.Footer);
		}

        /// <summary>
        /// uzavrit hlavicku, zobrazit podle typu stylu
        /// </summary>
        /// <param name="it"></param>
        /// <param name="writer"></param>
        private void RenderGridItem (DataGridItem it, HtmlTextWriter writer, ListItemType itType)
		{
            Style style = null;


			// stylu se da az ted, protoze az zde vime,o jaky se jedna typ bunky
			switch (itType)
			{
                case ListItemType.Header:
                    {
                        style = this.HeaderStyle;
                        break;
                    }
                case ListItemType.Footer:
                    {
                        style = this.FooterStyle;
                        break;
                    }
                case ListItemType.AlternatingItem:
                    {
                        style = this.AlternatingItemStyle;
                        break;
                    }
                case ListItemType.Pager:
                    {
                        style = this.PagerStyle;
                        break;
                    }
                case ListItemType.SelectedItem:
                    {
                        style = this.SelectedItemStyle;
                        break;
                    }
                case ListItemType.Separator:
                    {
                        style=this.SeparatorItemStyle;
                        break;
                    }
				default:
					{
                        style = this.ItemStyle;
						break;
					}
            }

            // Only the row's display style and CSS class are copied by hand, because the row's own
            // attribute rendering is bypassed below. Other inline styles on the row are not
            // written.
            if (!string.IsNullOrEmpty(it.Style[HtmlTextWriterStyle.Display]))
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, it.Style[HtmlTextWriterStyle.Display]);

            if (!string.IsNullOrEmpty(it.CssClass))
                writer.AddAttribute(HtmlTextWriterAttribute.Class, it.CssClass);

            if (style != null)
                style.AddAttributesToRender(writer);

            if (itType == ListItemType.Item || itType == ListItemType.AlternatingItem)
            {
                if (_javascriptHighlight)
                {
                    // Hover restores the row's own style class on mouse-out. This is set only for
                    // Item and AlternatingItem rows, where style is never null.
                    writer.AddAttribute("onmouseover", string.Format("this.className='{0}'", this.SelectedItemStyle.CssClass));
                    writer.AddAttribute("onmouseout", string.Format("this.className='{0}'", style.CssClass));
                }
                if (_generateRowsId)
                {
                    if (!string.IsNullOrEmpty(_RowsIdFormat))
                    {
                        string rowsIdPrefix = _RowsIdPrefix;
                        // The prefix comes from the data row only while DataItem is still present,
                        // which is normally only during the binding request. Otherwise the fixed
                        // prefix is used, falling back to "it".
                        if (it.DataItem is DataRowView && !string.IsNullOrEmpty(_RowsIdPrefixField))
                        {
                            rowsIdPrefix = Convert.ToString(((DataRowView)it.DataItem)[_RowsIdPrefixField]);
                        }
                        if (string.IsNullOrEmpty(rowsIdPrefix))
                        {
                            rowsIdPrefix = "it";
                        }

                        // With the default format, grid "g1", prefix "it" and ItemIndex 3 give the
                        // id "g1_it_3".
                        writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Id, string.Format(_RowsIdFormat, this.ClientID, rowsIdPrefix, it.ItemIndex));
                    }
                    else
                    {
                        writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Id, it.ClientID);
                    }
                }
                else if (it.Attributes["id"] != null)
                {
                    writer.AddAttribute(System.Web.UI.HtmlTextWriterAttribute.Id, it.Attributes["id"]);
                }
            }
			// otviraci tag
			if(Columns.Count>0)
			{
				it.RenderBeginTag (writer);
				// Cells are indexed by column, so a cell only renders when its column is visible.
				// Column styles are written first, so they become the attributes of that cell's
				// tag.
				for (int i=0;i<it.Controls.Count && i<Columns.Count;i++) 
				{
					// jen pokud je sloupec viditelny
					if(Columns[i].Visible)
					{
						switch(itType)
						{
                            case ListItemType.Header:
                                {
                                    Columns[i].HeaderStyle.AddAttributesToRender(writer);
                                    break;
                                }
                            case ListItemType.Footer:
                                {
                                    Columns[i].FooterStyle.AddAttributesToRender(writer);
                                    break;
                                }
                            case ListItemType.Item:
                            case ListItemType.AlternatingItem:
                                {
                                    Columns[i].ItemStyle.AddAttributesToRender(writer);
                                    break;
                                }
						}
						it.Controls[i].RenderControl(writer);
					}
				}
				// pro sichr, pokud se tam nenalezl pager, vykresli se na konec
				if(Columns.Count>0)
				{
					// Cells beyond the column count, such as a pager cell or a separator's single
					// cell, are rendered unconditionally.
					for(int i=Columns.Count;i<it.Controls.Count;i++)
					{
						it.Controls[i].RenderControl(writer);
					}
				}
				it.RenderEndTag (writer);
			}
			else
			{
				it.RenderControl(writer);
			}
		}

		private void RenderTopPager(HtmlTextWriter writer)
		{
			if(!AllowPaging) return;
			if(!HasControls()) return;
			// The top pager is assumed to be the first child of the inner table and the bottom
			// pager its last. In the split layout its colspan is stretched across all repeated
			// columns.
			if(PagerStyle.Position==PagerPosition.Bottom) return;
			// vykresleni pouze v pripade, ze je takto nastaveno
			PagerStyle.AddAttributesToRender(writer);
			// pokud je na strance pager, musi se aplikovat okenko
			DataGridItem topPager = this.Controls[0].Controls[0] as DataGridItem;
			// prizpusobeni colspanu
			if(_columnRepeatingActive) ((TableCell)topPager.Cells[0]).ColumnSpan=_repeatingColumns;
            if (topPager.Cells[0] != null && this.PagerTopStyle!=null)
				topPager.Cells[0].CssClass = this.PagerTopStyle.CssClass;
			topPager.RenderControl (writer);
		}
		private void RenderBottomPager(HtmlTextWriter writer)
		{
			if(!AllowPaging) return;
			if(!HasControls()) return;
			if(PagerStyle.Position==PagerPosition.Top) return;
			// vykresleni pouze v pripade, ze je takto nastaveno
			PagerStyle.AddAttributesToRender(writer);
			// pokud je na strance pager, musi se aplikovat okenko
			DataGridItem bottomPager = this.Controls[0].Controls[this.Controls[0].Controls.Count-1] as DataGridItem;
			// prizpusobeni colspanu
			if(_columnRepeatingActive) ((TableCell)bottomPager.Cells[0]).ColumnSpan=_repeatingColumns;
			bottomPager.RenderControl (writer);
		}

		private DataGridItem getEmptyRow()
		{
			// vytvori prazdny radek. Je to table, ktery se prida do kazde bunky v tabulce, 
			// ktera je zatim prazdna
			var retval= new DataGridItem(0,0,ListItemType.Item);
			// zjisteni poctu sloupcu
            Table tab = this.Controls[0] as Table;
			// Row 1 is used for the column count because row 0 may be the top pager with one
			// spanning cell. This needs at least two rows in the table.
			int colCount = tab.Rows[1].Cells.Count;
			
			if(_mergeEmptyRow)
			{
				var tc = new TableCell();
				tc.Attributes.Add("colspan", colCount.ToString());
				tc.Text = "&nbsp;";
				retval.Cells.Add(tc); 
			}
			else
			{
				for(int i=0;i<colCount;i++)
				{
					var td=new TableCell();
					td.Text = "&nbsp;";
					retval.Cells.Add(td);
				}
			}
			return (retval);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if(_columnRepeatingActive || (AllowPaging && !_pagerInsideTable))
			{
				if(_repeatingColumnCssStyle.Length>0) writer.AddAttribute("class", _repeatingColumnCssStyle);
				writer.AddAttribute("cellspacing", "0");
				writer.AddAttribute("cellpadding", "0");
				writer.AddAttribute("border","0");
				// Outer layout table for the split and external-pager modes; the queued id
				// attribute from RenderBeginTag lands here.
				writer.RenderBeginTag("table");
			
				// pager nahore
				RenderTopPager(writer);
			
				// table
				writer.AddAttribute("valign", "top");
				writer.RenderBeginTag("tr");
			}

            RenderTableBegin(writer);

			
			if(!_columnRepeatingActive && _pagerInsideTable)
			{
				RenderTopPager(writer);
			}

			// jednotlive Itemy v tabulce. Ty jsou ulozeny v tabulce s jednim atributem - Items
			// nektery z nich jsou header a footer, musi se tedy poupravovat pouze body
			// a polozky header a footer okopirovat a pridat do kazde novovytvoreneho sloupce			
			if(!HasControls()) return;

			// zjisteni Header a Footer
			DataGridItem pHeader = null;
			DataGridItem pFooter = null;
			if(ShowFooter || ShowHeader)
			{
				foreach(DataGridItem pItem in Controls[0].Controls)
				{
					if(pItem.ItemType==ListItemType.Header) pHeader=pItem;
					if(pItem.ItemType==ListItemType.Footer) pFooter=pItem;
					if(pHeader!=null && pFooter!=null) break;
				}
				// Header and footer items can exist while hidden, so they are cleared here to keep
				// them from being rendered.
				if(!ShowFooter) pFooter = null;
				if(!ShowHeader) pHeader = null;
			}

			// vykresleni headeru
			RenderHeader(pHeader, writer);
			// vykresleni itemu
			// aktualni polozka se pocita pouze pro repeating columns
			int itemCountCheck=0;

			ListItemType itType;
			
			foreach(DataGridItem dgi in Controls[0].Controls)
			{
				switch (dgi.ItemType)
				{
					case ListItemType.Item:
					case ListItemType.AlternatingItem:
                    case ListItemType.SelectedItem:
                    case ListItemType.EditItem:
                    case ListItemType.Separator:
					{
						// zde musi byt na headera i footera, jelikoz to by jinak skoncilo tim,ze se vytisknou pod sebou 2x

						// pokud se renderuje v x sloupcu, je nutne otestovat zda-li neni dosazen limit a v tom pripade 
						// vypustit sloupec, pokud jsou dosazeny minRows a pritom prisly jeste dalsi prvky,
						// je nutne vytvorit dalsi sloupec
						if(_columnRepeatingActive)
						{
							// pokud je dosazen konec, vytvori se novy sloupec a pokud je bude stale
							// dat, vytvori se i druhy radek
							if(itemCountCheck>=_itemCountPerColumn)
							{
								RenderFooter(pFooter, writer);
								this.RenderTableEnd(writer);

                                this.RenderTableBegin(writer);
								RenderHeader(pHeader, writer);
								itemCountCheck=0;
							}
						}
						itType=dgi.ItemType;
						RenderGridItem(dgi, writer, itType);
						itemCountCheck++;
						break;
					}
				}
			}
	
			if(_createEmptyRows)
			{
				// vytvori nastaveny pocet radek, ktere budou prazdne - jen pokud neni
				// pritomen repeatingcolumn
				
				// vytvori se jeden prazdny radek, a ten se pak zkopiruje tolikrat, kolikrat je treba
				DataGridItem dgi = getEmptyRow();
				if(_emptyRowCssStyle.Length>0) dgi.Attributes.Add("class", _emptyRowCssStyle);
				else dgi.ApplyStyle(ItemStyle);
				// vykresleni (od posledniho prikreslene polozky)
				for(int i=itemCountCheck;i<_itemCountPerColumn;i++)
				{
					dgi.RenderControl(writer);
				}
			}
			
			// vykresleni footeru
			RenderFooter(pFooter, writer);
			
			if(!_columnRepeatingActive && _pagerInsideTable)
			{
				RenderBottomPager(writer);
			}

		}




		protected override DataGridItem CreateItem(int itemIndex, int dataSourceIndex, ListItemType itemType)
		{
		    if(itemType == ListItemType.Item || itemType == ListItemType.AlternatingItem)
		    {
		        bool ret=false;
		        
		        // je nastavena volba alternace - takovou metodu je treba sprvane otestovat
		        // a jsou dokonce 3 zpusoby
		        switch(AlternatingType)
		        {
		            case eAlternatingType.Odd:
		            {
		                // Odd puts even indexes in the alternating style, so rows 0, 2, 4 are
		                // alternating; Even does the reverse.
		                ret = (itemIndex%2==0);
		                break;
		            }
		            case eAlternatingType.Even:
		            {
		                ret = (itemIndex%2==1);
		                break;
		            }
		            case eAlternatingType.DataKeyChange:
		            {
		                // alternace na zmene data key datagridu
		                if(DataKeyField.Length>0 && itemIndex<DataKeys.Count &&
		                   itemIndex>=0 && DataKeys[itemIndex].Equals(_alternatingLastDataKey)==false)
		                {
		                    // zmena dat, je nutne vymenit stav nebo pokud aktualne ma stav 0 nastavit na 1
		                    _alternatingLastDataKey = DataKeys[itemIndex];
		                    _alternatingDataKeyAlternating = !_alternatingDataKeyAlternating;
		                }
		                ret = _alternatingDataKeyAlternating;
		                break;
		            }
		            case eAlternatingType.Event:
		            {
		                // alternace se deje na zaklade eventu, ktery je vyzvan pro kazdy cyklus.
		                ret = OnAcquireAlternating(dataSourceIndex);
		                break;
		            }
		         }
		        // The base grid's own alternating choice is overridden by the result of the chosen
		        // rule.
		        itemType = ret?ListItemType.AlternatingItem:ListItemType.Item;
		    }
		    return (base.CreateItem(itemIndex, dataSourceIndex, itemType));
		}

		/// <summary>
		/// Inserts custom separator line into the grid. If index is out of range, the item is add as last of visible items (footer is count in)
		/// </summary>
		/// <param name="index">Index of the item which will be insert before. Header item has index 0, first item index is 1 etc.</param>
		/// <param name="text">Anything that can be render with default DataGridItem rendering method.</param>
		public TableCell InsertSeparator(int index, string text)
		{
			DataGridItem dgi = new DataGridItem(-1, -1, ListItemType.Separator);
			TableCell tc = new TableCell();
			tc.Text = text;
			tc.ColumnSpan = Columns.Count;
			dgi.Cells.Add(tc);

			// An index at or past Items.Count puts the separator at the end, in front of the
			// last child: the bottom pager when paging, else the footer when a footer is shown.
			if (index >= Items.Count) {
				// Last one item
				if (ShowFooter || AllowPaging) {
					Controls[0].Controls.AddAt(Controls[0].Controls.Count-1, dgi);
				} else {
					Controls[0].Controls.Add(dgi);
				}
			} else {
				if(ShowHeader) {
					// With a header shown, index 0 means right after the header.
					index ++;
				}
				Controls[0].Controls.AddAt(index, dgi);
			}
		        
			return tc;
		}




		#region Localization

        /// <summary>
		/// jazykova sekce k nalezeni hodnoty - pokud neni nastavena, pouzije se prazdny retezec
		/// </summary>
		private string _lngKey = null;
		[Category("Localization")]
		[DefaultValue("")]
		public string lngKey
		{
			get { return(_lngKey==null?string.Empty:_lngKey); }
			set { _lngKey = (value != null ? value.ToLower() : null); }
		}

        /// <summary>
        /// Prozacha Localize tak, ze nastavi vstupni hodnoty pro label
        /// </summary>
        /// <param name="lng">Jazykovy servis</param>
        /// <param name="section">Jazykova sekce</param>
        public void Localize(cz.belletix.util.ILocalizationContext lng, string section)
        {
            // The current header text, lowercased, is appended to lngKey to form the lookup key.
            // Calling this twice looks up the already translated text.
            for(int i=0;i<Columns.Count;i++) Columns[i].HeaderText=lng.GetText(section, lngKey+Columns[i].HeaderText.ToLower());
        }

        /// <summary>
        /// Prida polozky klice do seznamu
        /// </summary>
        /// <param name="list"></param>
        public void getLanguageKeys(LanguageKeyList list)
        {
            for(int i=0;i<Columns.Count;i++) 
            {
                string key = lngKey+Columns[i].HeaderText.ToLower();
                // Each key is added with a null value, so no default text is reported for it.
                list.Add(key, null);
            }
        }

		#endregion Localization

	}
}
