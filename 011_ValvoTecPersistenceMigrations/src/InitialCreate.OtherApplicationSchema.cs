namespace ValvoTec.Persistence.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class InitialCreate : DbMigration, IMigrationMetadata
    {
        string IMigrationMetadata.Id
        {
            get { return "202604031518428_InitialCreate"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            CreateTable(
                "dbo.code_assist",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        category = c.Int(nullable: false),
                        project_code = c.String(maxLength: 4000),
                        param_code = c.String(maxLength: 4000),
                        block_code = c.String(maxLength: 4000),
                        unit_code = c.String(maxLength: 4000),
                        level_code = c.String(maxLength: 4000),
                        room_code = c.Int(nullable: false),
                        data_source = c.Int(),
                        machine_name = c.String(maxLength: 4000),
                        remark = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.columns_config",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        view_name = c.String(nullable: false, maxLength: 250),
                        column_name = c.String(maxLength: 250),
                        column_code = c.String(maxLength: 250),
                        font_name = c.String(maxLength: 250),
                        font_bold = c.Int(nullable: false),
                        font_color = c.String(maxLength: 250),
                        background_color = c.String(maxLength: 250),
                        alignment = c.String(maxLength: 250),
                        column_width = c.Int(),
                        column_visible = c.Int(nullable: false),
                        column_replace = c.String(maxLength: 250),
                        template_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.crt_variable",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        key_code = c.String(nullable: false, maxLength: 250),
                        variable_name = c.String(maxLength: 250),
                        variable_value = c.String(maxLength: 250),
                        commander = c.String(maxLength: 250),
                        remark = c.String(maxLength: 250),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.database_version",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        version_id = c.Double(nullable: false),
                        executed = c.DateTime(nullable: false),
                        schema_code = c.String(nullable: false, maxLength: 250),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.def_route",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        route_code = c.String(nullable: false, maxLength: 250),
                        route_name = c.String(maxLength: 250),
                        remark = c.String(maxLength: 250),
                        status = c.Int(nullable: false),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.def_route_action",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        route_code = c.String(nullable: false, maxLength: 250),
                        action_code = c.String(nullable: false, maxLength: 250),
                        action_name = c.String(maxLength: 250),
                        status = c.Int(nullable: false),
                        remark = c.String(maxLength: 250),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.def_rule",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        rule_code = c.String(nullable: false, maxLength: 250),
                        rule_name = c.String(maxLength: 250),
                        remark = c.String(maxLength: 250),
                        status = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.def_rule_item",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        rule_code = c.String(nullable: false, maxLength: 250),
                        field_code = c.String(nullable: false, maxLength: 250),
                        operation_code = c.String(nullable: false, maxLength: 250),
                        work_mode = c.String(maxLength: 250),
                        reference_value = c.String(maxLength: 250),
                        error_info = c.String(maxLength: 250),
                        remark = c.String(maxLength: 250),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.def_seqno",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        key_code = c.Long(nullable: false),
                        seq_id = c.Long(nullable: false),
                        status = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.def_validation",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        field_name = c.String(nullable: false, maxLength: 250),
                        field_code = c.String(nullable: false, maxLength: 250),
                        target_table = c.String(maxLength: 250),
                        target_code = c.String(maxLength: 250),
                        field_type = c.String(maxLength: 250),
                        format_type = c.String(maxLength: 250),
                        reference_value = c.String(maxLength: 250),
                        within_range = c.String(maxLength: 250),
                        is_required = c.Int(nullable: false),
                        is_editable = c.Int(nullable: false),
                        output_columns = c.String(maxLength: 250),
                        style_code = c.String(maxLength: 250),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.dict_code",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        dict_id = c.Long(nullable: false),
                        dict_code = c.String(nullable: false, maxLength: 250),
                        dict_name = c.String(nullable: false, maxLength: 250),
                        sub_id = c.Long(),
                        full_path = c.String(),
                        depth = c.Int(nullable: false),
                        multi_select = c.Int(nullable: false),
                        status = c.Int(nullable: false),
                        display_order = c.Int(nullable: false),
                        remark = c.String(),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.dict_field",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        dict_id = c.Long(nullable: false),
                        dict_code = c.String(nullable: false, maxLength: 250),
                        dict_name = c.String(nullable: false, maxLength: 250),
                        status = c.Int(nullable: false),
                        multi_select = c.Int(nullable: false),
                        remark = c.String(),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.dst_allocation",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        village_id = c.Long(nullable: false),
                        org_id = c.Long(nullable: false),
                        role_name = c.String(nullable: false, maxLength: 4000),
                        display_order = c.Int(nullable: false),
                        status = c.Int(nullable: false),
                        remark = c.String(maxLength: 4000),
                        version_id = c.Long(nullable: false),
                        area_id = c.Long(),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.dst_area",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        origin_id = c.Long(nullable: false),
                        area_name = c.String(nullable: false, maxLength: 4000),
                        area_level = c.Int(nullable: false),
                        direct_under_code = c.String(nullable: false, maxLength: 4000),
                        type_code = c.String(nullable: false, maxLength: 4000),
                        full_name = c.String(maxLength: 4000),
                        initial_code = c.String(maxLength: 4000),
                        zip_code = c.String(maxLength: 4000),
                        area_alias = c.String(maxLength: 4000),
                        post_code = c.String(maxLength: 4000),
                        self_area_code = c.String(maxLength: 4000),
                        orig_code = c.String(maxLength: 4000),
                      
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.dst_convergence",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        village_id = c.Long(nullable: false),
                        parent_id = c.Long(),
                        root_org_id = c.Long(nullable: false),
                        source_org_id = c.Long(nullable: false),
                        rel_type = c.Int(nullable: false),
                        depth = c.Int(nullable: false),
                        full_path = c.String(),
                        role_name = c.String(nullable: false, maxLength: 4000),
                        display_order = c.Int(nullable: false),
                        status = c.Int(nullable: false),
                        version_id = c.Long(nullable: false),
                        area_id = c.Long(),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.dst_field",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        origin_id = c.Long(nullable: false),
                        parent_id = c.Long(nullable: false),
                        field_name = c.String(nullable: false, maxLength: 4000),
                        query_param = c.String(nullable: false, maxLength: 4000),
                        field_level = c.Int(nullable: false),
                        direct_under_code = c.String(nullable: false, maxLength: 4000),
                        type_code = c.String(nullable: false, maxLength: 4000),
                        full_name = c.String(maxLength: 4000),
                        initial_code = c.String(maxLength: 4000),
                        zip_code = c.String(maxLength: 4000),
                        field_alias = c.String(maxLength: 4000),
                        post_code = c.String(maxLength: 4000),
                        self_field_code = c.String(maxLength: 4000),
                        orig_code = c.String(maxLength: 4000),
                      
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.dst_village",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        origin_id = c.Long(nullable: false),
                        village_name = c.String(nullable: false, maxLength: 4000),
                        village_label = c.String(nullable: false, maxLength: 4000),
                        zip_code = c.String(maxLength: 4000),
                        full_address = c.String(maxLength: 4000),
                        address = c.String(maxLength: 4000),
                        direct_town_code = c.String(maxLength: 4000),
                        village_mark = c.String(maxLength: 4000),
                        village_alias = c.String(maxLength: 4000),
                        post_code = c.String(maxLength: 4000),
                        self_village_code = c.String(maxLength: 4000),
                        orig_code = c.String(maxLength: 4000),
                        type_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_account",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        user_code = c.String(nullable: false, maxLength: 4000),
                        user_name = c.String(nullable: false, maxLength: 4000),
                        password = c.String(nullable: false, maxLength: 4000),
                        icon_url = c.String(maxLength: 4000),
                        indiv_id = c.Long(),
                        org_id = c.Long(nullable: false),
                        wx_openid = c.String(maxLength: 4000),
                        wx_userinfo = c.String(maxLength: 4000),
                        conversant = c.Boolean(),
                        reset_flag = c.Boolean(nullable: false),
                        frozen_flag = c.Boolean(nullable: false),
                        deletion_flag = c.Boolean(nullable: false),
                        few_attempts = c.Int(nullable: false),
                        created = c.DateTime(nullable: false),
                        modified = c.DateTime(nullable: false),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_dap_adapter",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        adapter_id = c.String(maxLength: 4000),
                        org_code = c.String(maxLength: 4000),
                        org_name = c.String(maxLength: 4000),
                        direct_org_code = c.String(maxLength: 4000),
                        direct_org_name = c.String(maxLength: 4000),
                        department_code = c.String(maxLength: 4000),
                        department_name = c.String(maxLength: 4000),
                        opr_username = c.String(maxLength: 4000),
                        opr_password = c.String(maxLength: 4000),
                        auth_token = c.String(maxLength: 4000),
                        ctx_http_code = c.String(maxLength: 4000),
                        ctx_http_url = c.String(maxLength: 4000),
                        ctx_ws_code = c.String(maxLength: 4000),
                        ctx_ws_url = c.String(maxLength: 4000),
                        varity_code = c.String(maxLength: 4000),
                        varity_comment = c.String(maxLength: 4000),
                        version_code = c.String(maxLength: 4000),
                        version_date = c.String(maxLength: 4000),
                        deletion_flag = c.Boolean(nullable: false),
                        created = c.DateTime(nullable: false),
                        modified = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_feature",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        feature_code = c.String(nullable: false, maxLength: 4000),
                        feature_text = c.String(maxLength: 4000),
                        feature_path = c.String(maxLength: 4000),
                        feature_type = c.Int(nullable: false),
                        parent_id = c.Long(nullable: false),
                        full_name = c.String(maxLength: 4000),
                        display_order = c.Int(nullable: false),
                        done_flag = c.Boolean(nullable: false),
                        miniapp_show = c.Boolean(nullable: false),
                        @checked = c.Boolean(nullable: false),
                        version_id = c.Long(nullable: false),
                        remark = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_function",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        function_code = c.String(nullable: false, maxLength: 4000),
                        function_text = c.String(maxLength: 4000),
                        data_table = c.String(maxLength: 4000),
                        screen_layout = c.String(maxLength: 4000),
                        screen_refresh = c.Boolean(nullable: false),
                        refresh_freq = c.Int(nullable: false),
                        screen_voice = c.Boolean(nullable: false),
                        screen_data = c.Boolean(nullable: false),
                        screen_front = c.Boolean(nullable: false),
                        screen_music = c.Boolean(nullable: false),
                        screen_email = c.Boolean(nullable: false),
                        screen_switch = c.Boolean(nullable: false),
                        dispatch_code = c.String(maxLength: 4000),
                        order_base = c.Int(nullable: false),
                        must_kind = c.Int(nullable: false),
                        must_class = c.Int(nullable: false),
                        is_single_source = c.Int(nullable: false),
                        is_multi_service = c.Int(nullable: false),
                        is_effective = c.Int(nullable: false),
                        is_family = c.Int(nullable: false),
                        is_member = c.Int(nullable: false),
                        income_from_data = c.String(maxLength: 4000),
                        service_from_data = c.String(maxLength: 4000),
                        timelimit_data = c.String(maxLength: 4000),
                        service_effective_code = c.String(maxLength: 4000),
                        created = c.DateTime(nullable: false),
                        modified = c.DateTime(nullable: false),
                        version_id = c.Long(nullable: false),
                        remark = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_menu_bar",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        func_id = c.Long(nullable: false),
                        menu_text = c.String(maxLength: 4000),
                        display_order = c.Int(nullable: false),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_operation",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        operation_code = c.String(nullable: false, maxLength: 4000),
                        operation_text = c.String(maxLength: 4000),
                        ip_address = c.String(maxLength: 4000),
                        feature_code = c.String(maxLength: 4000),
                        opr_data = c.String(maxLength: 4000),
                        user_code = c.String(maxLength: 4000),
                        user_name = c.String(maxLength: 4000),
                        unit_code = c.String(maxLength: 4000),
                        city_code = c.String(maxLength: 4000),
                        town_code = c.String(maxLength: 4000),
                        village_code = c.String(maxLength: 4000),
                        opr_time = c.DateTime(),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_organization",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        root_id = c.Long(nullable: false),
                        parent_id = c.Long(nullable: false),
                        full_path = c.String(maxLength: 4000),
                        full_name = c.String(maxLength: 4000),
                        type_level1 = c.Int(nullable: false),
                        type_level2 = c.Int(nullable: false),
                        type_level3 = c.Int(nullable: false),
                        type_level4 = c.Int(nullable: false),
                        display_order = c.Int(nullable: false),
                        is_leaf = c.Boolean(nullable: false),
                        done_flag = c.Boolean(nullable: false),
                        unit_code = c.String(maxLength: 4000),
                        area_id = c.Long(nullable: false),
                        user_id1 = c.Long(),
                        user_id2 = c.Long(),
                        user_id3 = c.Long(),
                        version_id = c.Long(nullable: false),
                        remark = c.String(maxLength: 4000),
                        organ_code = c.String(maxLength: 4000),
                        org_name = c.String(maxLength: 4000),
                        initial_code = c.String(),
                        card_code = c.String(maxLength: 4000),
                        passfree_code = c.String(maxLength: 4000),
                        organ_kind = c.Int(nullable: false),
                        organ_level = c.Int(nullable: false),
                        organ_ext = c.Int(nullable: false),
                        category = c.Int(nullable: false),
                        short_name = c.String(maxLength: 4000),
                        full_code = c.String(maxLength: 4000),
                        ownership_level = c.Int(nullable: false),
                        one_level_code = c.String(maxLength: 4000),
                        two_level_code = c.String(maxLength: 4000),
                        three_level_code = c.String(maxLength: 4000),
                        four_level_code = c.String(maxLength: 4000),
                        external_code = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_query",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        query_code = c.String(nullable: false, maxLength: 4000),
                        entity_code = c.String(maxLength: 4000),
                        entity_name = c.String(maxLength: 4000),
                        reserve_field = c.String(maxLength: 4000),
                        select_code = c.String(maxLength: 4000),
                        from_code = c.String(maxLength: 4000),
                        where_code = c.String(maxLength: 4000),
                        group_code = c.String(maxLength: 4000),
                        order_code = c.String(maxLength: 4000),
                        corp_field = c.String(maxLength: 4000),
                        town_field = c.String(maxLength: 4000),
                        vill_field = c.String(maxLength: 4000),
                        qbe_code = c.String(maxLength: 4000),
                        is_page_query = c.Int(nullable: false),
                        version_id = c.Long(nullable: false),
                        remark = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_query_category",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        category_code = c.String(nullable: false, maxLength: 4000),
                        category_text = c.String(maxLength: 4000),
                        parent_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_report_form",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        form_code = c.String(nullable: false, maxLength: 4000),
                        form_text = c.String(maxLength: 4000),
                        report_type = c.Int(nullable: false),
                        page_size = c.Int(nullable: false),
                        page_direct = c.Int(nullable: false),
                        margin_t = c.Int(nullable: false),
                        margin_b = c.Int(nullable: false),
                        margin_l = c.Int(nullable: false),
                        margin_r = c.Int(nullable: false),
                        width = c.Int(nullable: false),
                        height = c.Int(nullable: false),
                        data_source = c.Int(nullable: false),
                        sql_text = c.String(maxLength: 4000),
                        report_path = c.String(maxLength: 4000),
                        caption_html = c.String(maxLength: 4000),
                        body_html = c.String(maxLength: 4000),
                        signs_html = c.String(maxLength: 4000),
                        created = c.DateTime(nullable: false),
                        modified = c.DateTime(nullable: false),
                        remark = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_report_type",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        type_code = c.String(nullable: false, maxLength: 4000),
                        type_text = c.String(maxLength: 4000),
                        parent_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_role",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        role_code = c.String(nullable: false, maxLength: 250),
                        role_name = c.String(nullable: false, maxLength: 250),
                        parent_id = c.Long(nullable: false),
                        full_path = c.String(maxLength: 250),
                        depth = c.Int(nullable: false),
                        module_org_id = c.Long(nullable: false),
                        is_leaf = c.Int(nullable: false),
                        data_scope = c.Int(nullable: false),
                        has_operation = c.Int(nullable: false),
                        can_modify = c.Int(nullable: false),
                        can_copy = c.Int(nullable: false),
                        display_order = c.Int(nullable: false),
                        status = c.Int(nullable: false),
                        miniapp_show = c.Int(nullable: false),
                        created = c.DateTime(nullable: false),
                        modified = c.DateTime(nullable: false),
                        version_id = c.Long(nullable: false),
                        remark = c.String(nullable: false, maxLength: 250),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_role_authority",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        role_id = c.Long(nullable: false),
                        feature_id = c.Long(nullable: false),
                        operation_code = c.String(nullable: false, maxLength: 4000),
                        entitys_url = c.String(maxLength: 4000),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_tablet_function",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        tfunc_code = c.String(nullable: false, maxLength: 4000),
                        tfunc_text = c.String(maxLength: 4000),
                        func_id = c.Long(nullable: false),
                        brower_url = c.String(maxLength: 4000),
                        application_url = c.String(maxLength: 4000),
                        phone_url = c.String(maxLength: 4000),
                        background_color = c.String(maxLength: 4000),
                        foreground_color = c.String(maxLength: 4000),
                        font_name = c.String(maxLength: 4000),
                        font_size = c.Int(nullable: false),
                        row_no = c.Int(nullable: false),
                        col_no = c.Int(nullable: false),
                        row_span = c.Int(nullable: false),
                        col_span = c.Int(nullable: false),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_template",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        template_code = c.String(nullable: false, maxLength: 4000),
                        template_name = c.String(maxLength: 4000),
                        remark = c.String(maxLength: 4000),
                        always_auto_gen = c.Boolean(nullable: false),
                        bean_class = c.String(maxLength: 4000),
                        route_code = c.String(maxLength: 4000),
                        route_action = c.String(maxLength: 4000),
                        view_url = c.String(maxLength: 4000),
                        entity_class = c.String(maxLength: 4000),
                        entity_code = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_template_category",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        category_code = c.String(nullable: false, maxLength: 4000),
                        category_name = c.String(maxLength: 4000),
                        remark = c.String(maxLength: 4000),
                        parent_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_version",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        version_id = c.Double(nullable: false),
                        db_deployed = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.frm_versionmodify",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        modify_id = c.Int(nullable: false),
                        modify_type = c.String(nullable: false, maxLength: 10),
                        object_name = c.String(nullable: false, maxLength: 50),
                        version_id = c.Decimal(nullable: false, precision: 18, scale: 2),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.wfm_request",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        bsn_id = c.String(maxLength: 4000),
                        bsn_rule = c.String(maxLength: 4000),
                        bsn_seq = c.Int(nullable: false),
                        req_time = c.DateTime(),
                        req_priority = c.Int(nullable: false),
                        req_view = c.String(maxLength: 4000),
                        org_id = c.Long(nullable: false),
                        user_id = c.Long(nullable: false),
                        job_mode = c.Int(nullable: false),
                        assign_level = c.Int(nullable: false),
                        assign_type = c.Int(nullable: false),
                        assign_code = c.String(maxLength: 4000),
                        assign_name = c.String(maxLength: 4000),
                        act_user_code = c.String(maxLength: 4000),
                        act_user_name = c.String(maxLength: 4000),
                        act_org_code = c.String(maxLength: 4000),
                        act_org_name = c.String(maxLength: 4000),
                        biz_code = c.String(maxLength: 4000),
                        biz_data = c.String(maxLength: 4000),
                        req_view1 = c.String(maxLength: 4000),
                        req_view2 = c.String(maxLength: 4000),
                        req_remark = c.String(maxLength: 4000),
                        sla_flag = c.Decimal(nullable: false, precision: 10, scale: 4),
                        sla_hours = c.Int(nullable: false),
                        sla_deadline = c.DateTime(),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);

            CreateTable(
                "dbo.wfm_timelimit",
                c => new
                    {
                        id = c.Long(nullable: false, identity: true),
                        dealing_code = c.String(maxLength: 4000),
                        org_id = c.Long(nullable: false),
                        role_name = c.String(maxLength: 4000),
                        pattern = c.Int(nullable: false),
                        lr_level = c.Int(nullable: false),
                        user_day = c.Decimal(nullable: false, precision: 10, scale: 2),
                        user_hour = c.Decimal(nullable: false, precision: 10, scale: 2),
                        unit_day = c.Decimal(nullable: false, precision: 10, scale: 2),
                        unit_hour = c.Decimal(nullable: false, precision: 10, scale: 2),
                        immediate = c.Decimal(nullable: false, precision: 10, scale: 2),
                        version_id = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.wfm_timelimit");
            DropTable("dbo.wfm_request");
            DropTable("dbo.frm_versionmodify");
            DropTable("dbo.frm_version");
            DropTable("dbo.frm_template_category");
            DropTable("dbo.frm_template");
            DropTable("dbo.frm_tablet_function");
            DropTable("dbo.frm_role_authority");
            DropTable("dbo.frm_role");
            DropTable("dbo.frm_report_type");
            DropTable("dbo.frm_report_form");
            DropTable("dbo.frm_query_category");
            DropTable("dbo.frm_query");
            DropTable("dbo.frm_organization");
            DropTable("dbo.frm_operation");
            DropTable("dbo.frm_menu_bar");
            DropTable("dbo.frm_function");
            DropTable("dbo.frm_feature");
            DropTable("dbo.frm_dap_adapter");
            DropTable("dbo.frm_account");
            DropTable("dbo.dst_village");
            DropTable("dbo.dst_field");
            DropTable("dbo.dst_convergence");
            DropTable("dbo.dst_area");
            DropTable("dbo.dst_allocation");
            DropTable("dbo.dict_field");
            DropTable("dbo.dict_code");
            DropTable("dbo.def_validation");
            DropTable("dbo.def_seqno");
            DropTable("dbo.def_rule_item");
            DropTable("dbo.def_rule");
            DropTable("dbo.def_route_action");
            DropTable("dbo.def_route");
            DropTable("dbo.database_version");
            DropTable("dbo.crt_variable");
            DropTable("dbo.columns_config");
            DropTable("dbo.code_assist");
        }
    }
}
